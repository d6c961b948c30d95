/*
 * Models a device acknowledgement and converts it to and from bytes. ToArray writes the header,
 * address, identifier, length, confirmation, parameters and checksum, with multi-byte fields high
 * byte first. Parse reads the same fields and accepts the buffer only if ToArray of the result
 * reproduces it byte for byte. That round trip is the only check, so a wrong checksum, a wrong
 * length or extra trailing bytes all make Parse fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRN0N1117.Packet
{
    internal class Acknowledge : Packet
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

        public byte Confirmation
        {
            get;
            set;
        }

        public byte[] Parameters
        {
            get;
            set;
        }

        public Acknowledge(ushort Header, uint Address, byte Identifier, byte Confirmation, byte[] Parameters)
        {
            this.Header = Header;
            this.Address = Address;
            this.Identifier = Identifier;
            this.Confirmation = Confirmation;
            this.Parameters = Parameters;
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
            // The length counts the confirmation byte, each parameter and the two checksum bytes.
            // A reply with no parameters carries 3 and is 12 bytes long.
            ushort length = (ushort)(((this.Parameters == null) ? 0 : this.Parameters.Length) + 3);
            list.Add((byte)(length >> 8));
            list.Add((byte)length);
            list.Add(this.Confirmation);
            // Sums identifier, both length bytes, confirmation and each parameter, wrapping at
            // 65536, with header and address left out. Example: identifier 2, length 3,
            // confirmation 3 gives 2+0+3+3 = 8, written as bytes 0, 8.
            ushort checksum = (ushort)(this.Identifier + (length >> 8) + (byte)length + this.Confirmation);
            for (int i = 0; this.Parameters != null && i < this.Parameters.Length; i++)
            {
                list.Add(this.Parameters[i]);
                checksum += this.Parameters[i];
            }
            list.Add((byte)(checksum >> 8));
            list.Add((byte)checksum);
            Buffer = list.ToArray();
        }

        public static bool Parse(byte[] Buffer, out Acknowledge Acknowledge)
        {
            try
            {
                // The bytes are reversed so that BitConverter on a little-endian host reads the
                // big-endian field.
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
                byte confirmation = Buffer[9];
                byte[] parameters = null;
                // A length below 3 makes length - 3u wrap to a huge unsigned value, so the loop
                // runs past the buffer, throws and Parse returns false. Length 3 reads nothing and
                // leaves parameters null, which ToArray also writes as no bytes.
                for (int i = 0; i < length - 3u; i++)
                {
                    parameters = ((parameters == null) ? new byte[0] : parameters);
                    Array.Resize<byte>(ref parameters, parameters.Length + 1);
                    parameters[i] = Buffer[10 + i];
                }
                // The checksum bytes sit at offsets length+7 and length+8, and the comparison
                // below is what verifies them.
                ushort checksum = BitConverter.ToUInt16(new byte[]
                {
                    Buffer[10 + (int)length - 2],
                    Buffer[10 + (int)length - 3]
                }, 0);
                Acknowledge = new Acknowledge(header, address, identifier, confirmation, parameters);
                byte[] buffer = null;
                Acknowledge.ToArray(out buffer);
                // The out value is already assigned here, but it is set back to null before false
                // is returned.
                if (buffer.SequenceEqual(Buffer))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            Acknowledge = null;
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
