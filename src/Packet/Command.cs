/*
 * Builds outgoing command packets in the same byte layout as the device's acknowledgements, with
 * the instruction in place of the confirmation byte. Packets of this type are serialized and sent,
 * never parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRN0N1117.Packet
{
    internal class Command : Packet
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

        public byte Instruction
        {
            get;
            set;
        }

        public byte[] Parameters
        {
            get;
            set;
        }

        public Command(ushort Header, uint Address, byte Identifier, byte Instruction, byte[] Parameters)
        {
            this.Header = Header;
            this.Address = Address;
            this.Identifier = Identifier;
            this.Instruction = Instruction;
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
            // The length counts the instruction byte, each parameter and the two checksum bytes,
            // so the whole packet is 9 + length bytes.
            ushort length = (ushort)(((this.Parameters == null) ? 0 : this.Parameters.Length) + 3);
            list.Add((byte)(length >> 8));
            list.Add((byte)length);
            list.Add(this.Instruction);
            // Sums identifier, both length bytes, instruction and each parameter modulo 65536,
            // then writes the result high byte first.
            ushort checksum = (ushort)(this.Identifier + (length >> 8) + (byte)length + this.Instruction);
            for (int i = 0; this.Parameters != null && i < this.Parameters.Length; i++)
            {
                list.Add(this.Parameters[i]);
                checksum += this.Parameters[i];
            }
            list.Add((byte)(checksum >> 8));
            list.Add((byte)checksum);
            Buffer = list.ToArray();
        }

        public override string ToString()
        {
            byte[] Buffer;
            this.ToArray(out Buffer);
            return string.Join(",", Buffer);
        }
    }
}
