/*
 * Models a data packet from the device and converts it to and from bytes. Unlike the other packets
 * it has no confirmation or instruction byte: the values follow the length directly, then the
 * checksum. Parse reads the fields and accepts the buffer only if ToArray rebuilds it byte for
 * byte, which checks the length, checksum and total size at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRN0N1117.Packet
{
    internal class Data : Packet
    {
        public ushort Header
        {
            get;
            set;
        }

        public uint Address
        {
            get;
            set;
        }

        public byte Identifier
        {
            get;
            set;
        }

        public byte[] Values
        {
            get;
            set;
        }

        public Data(ushort Header, uint Address, byte Identifier, byte[] Values)
        {
            this.Header = Header;
            this.Address = Address;
            this.Identifier = Identifier;
            this.Values = Values;
        }

        public void ToArray(out byte[] Buffer)
        {
            List<byte> list = new List<byte>();
            list.Add((byte)(this.Header >> 8));
            list.Add((byte)this.Header);
            list.Add((byte)(this.Address >> 24));
            list.Add((byte)(this.Address >> 16));
            list.Add((byte)(this.Address >> 8));
            list.Add((byte)this.Address);
            list.Add(this.Identifier);
            // The length counts the values plus the two checksum bytes, so a packet is 9 + length
            // bytes. 12 values give length 14 and 23 bytes.
            ushort length = (ushort)(((this.Values == null) ? 0 : this.Values.Length) + 2);
            list.Add((byte)(length >> 8));
            list.Add((byte)length);
            // Sums identifier, both length bytes and every value, modulo 65536.
            ushort checksum = (ushort)(this.Identifier + (length >> 8) + (byte)length);
            for (int i = 0; this.Values != null && i < this.Values.Length; i++)
            {
                list.Add(this.Values[i]);
                checksum += this.Values[i];
            }
            list.Add((byte)(checksum >> 8));
            list.Add((byte)checksum);
            Buffer = list.ToArray();
        }

        public static bool Parse(byte[] Buffer, out Data Data)
        {
            try
            {
                ushort header = BitConverter.ToUInt16(new byte[]
                {
                    Buffer[1],
                    Buffer[0]
                }, 0);
                uint address = BitConverter.ToUInt32(new byte[]
                {
                    Buffer[5],
                    Buffer[4],
                    Buffer[3],
                    Buffer[2]
                }, 0);
                byte identifier = Buffer[6];
                uint length = BitConverter.ToUInt16(new byte[]
                {
                    Buffer[8],
                    Buffer[7]
                }, 0);
                byte[] values = null;
                // A length below 2 makes length - 2u wrap, the loop runs off the buffer and Parse
                // returns false. Length 2 leaves values null, which ToArray also writes as no
                // bytes.
                for (int i = 0; i < length - 2u; i++)
                {
                    values = ((values == null) ? new byte[0] : values);
                    Array.Resize<byte>(ref values, values.Length + 1);
                    values[i] = Buffer[9 + i];
                }
                // The checksum bytes sit at offsets length+7 and length+8, and the comparison
                // below verifies them.
                ushort checksum = BitConverter.ToUInt16(new byte[]
                {
                    Buffer[9 + (int)length - 1],
                    Buffer[9 + (int)length - 2]
                }, 0);
                Data = new Data(header, address, identifier, values);
                byte[] buffer = null;
                Data.ToArray(out buffer);
                // Any bytes after the checksum make the sequences differ, so Buffer must hold
                // exactly one packet.
                if (buffer.SequenceEqual(Buffer))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            Data = null;
            return false;
        }

        public override string ToString()
        {
            byte[] Buffer;
            this.ToArray(out Buffer);
            return string.Join(",", Buffer);
        }
    }
}
