// Stand-in for the card reader, a device that is not attached to these machines. It holds one end
// of a socat pseudo-terminal pair open as a serial port and answers the SDK's command frames, laid
// out as src/Packet lays them out: header 61185, address 4294967295, identifier, a length that
// counts the body and the checksum, the body, then a 16-bit checksum over identifier, length and
// body, every field big-endian.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace Reader
{
    public class CardReader : IDisposable
    {
        private SerialPort Port;

        private TextWriter Output;

        private ConcurrentQueue<string> Cards = new ConcurrentQueue<string>();

        private volatile bool Closed;

        public CardReader(string PortName, TextWriter Output)
        {
            this.Output = Output;
            this.Port = new SerialPort(PortName, 9600);
            this.Port.Open();
            Thread thread = new Thread(this.Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// A card held to the reader: the next UpCard command takes it.
        /// </summary>
        public void Present(string Card)
        {
            this.Cards.Enqueue(Card);
        }

        public void Dispose()
        {
            this.Closed = true;
            this.Port.Close();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    byte[] head = this.Read(9);
                    this.Answer(head[6], this.Read(head[7] << 8 | head[8]));
                }
            }
            catch (Exception) when (this.Closed)
            {
                // Dispose closed the port.
            }
        }

        private byte[] Read(int Length)
        {
            byte[] buffer = new byte[Length];
            for (int read = 0; read < Length; )
            {
                read += this.Port.Read(buffer, read, Length - read);
            }
            return buffer;
        }

        /// <summary>
        /// Body holds the instruction, the parameters and the checksum.
        /// </summary>
        private void Answer(byte Identifier, byte[] Body)
        {
            int sum = Identifier + (Body.Length >> 8) + (Body.Length & 255);
            for (int i = 0; i < Body.Length - 2; i++)
            {
                sum += Body[i];
            }
            if (Body.Length < 3 || (ushort)sum != (Body[Body.Length - 2] << 8 | Body[Body.Length - 1]))
            {
                this.Send(2, 1);
            }
            else if (Body[0] == 1)
            {
                // ReadyToTransfer and NoCard are both 3: the data frame alone tells them apart.
                this.Send(2, 3);
                string card;
                if (this.Cards.TryDequeue(out card))
                {
                    byte[] values = new byte[12];
                    for (int i = 0; i < 10 && i < card.Length; i++)
                    {
                        values[i] = (byte)card[i];
                    }
                    this.Send(4, values);
                }
            }
            else if (Body[0] == 2)
            {
                this.Send(2, 0);
                this.Output.WriteLine("relay " + Body[1] + " open for " + (Body[2] << 8 | Body[3]) + " ms");
            }
        }

        /// <summary>
        /// Body is the confirmation and its parameters in an Acknowledge, the values in a Data frame.
        /// </summary>
        private void Send(byte Identifier, params byte[] Body)
        {
            int length = Body.Length + 2;
            byte[] frame = new byte[9 + length];
            frame[0] = 61185 >> 8;
            frame[1] = 61185 & 255;
            frame[2] = frame[3] = frame[4] = frame[5] = 255;
            frame[6] = Identifier;
            frame[7] = (byte)(length >> 8);
            frame[8] = (byte)length;
            int sum = Identifier + frame[7] + frame[8];
            for (int i = 0; i < Body.Length; i++)
            {
                frame[9 + i] = Body[i];
                sum += Body[i];
            }
            frame[9 + Body.Length] = (byte)(sum >> 8);
            frame[10 + Body.Length] = (byte)sum;
            this.Port.Write(frame, 0, frame.Length);
        }
    }
}
