/*
 * Fetches a card number from the device in a two-step serial exchange. Execute opens its own port
 * and sends a command packet with no parameters. It expects a 12-byte acknowledgement confirming
 * ReadyToTransfer, and only then reads a 23-byte data packet typed EndOfData whose first ten
 * values become Number. A failed read, parse or field check returns false and leaves Number
 * unchanged, and the port is closed in finally. Status, Executed and Wait form a separate
 * completion flag that callers poll.
 */
using PRN0N1117.Packet;
using PRN0N1117.Port.Serial;
using System;
using System.IO.Ports;
using System.Threading;

namespace PRN0N1117.Command
{
    internal class UpCard : ICommand
    {
        public CommandStatus Status
        {
            get;
            set;
        }

        /// <summary>
        /// True for both final states, so it reports that the command finished, not that it
        /// succeeded.
        /// </summary>
        public bool Executed
        {
            get
            {
                return this.Status == CommandStatus.ExecutedSuccessfully || this.Status == CommandStatus.FailToExecute;
            }
        }

        public string Number
        {
            get;
            private set;
        }

        public UpCard()
        {
            this.Status = CommandStatus.None;
        }

        public bool Execute(string Port, int BaudRate)
        {
            SerialPort serialPort = null;
            try
            {
                serialPort = new SerialPort(Port, BaudRate);
                serialPort.Open();
                // With no parameters the packet is 12 bytes, with length field 3 and checksum
                // 1+0+3+1 = 5.
                PRN0N1117.Packet.Command command = new PRN0N1117.Packet.Command(Defination.Header, Defination.Address, Identifier.Command, Instruction.UpCard, null);
                byte[] Buffer;
                command.ToArray(out Buffer);
                if (!PRN0N1117.Port.Serial.Helper.Write(serialPort, 2000, Buffer))
                {
                    return false;
                }
                else
                {
                    byte[] response;
                    // The first reply must be a bare 12-byte acknowledgement. The data packet is
                    // read afterwards from the same open port, within a further 2000 ms.
                    if (!PRN0N1117.Port.Serial.Helper.Read(serialPort, 2000, 12, out response))
                    {
                        return false;
                    }
                    else
                    {
                        if (response == null)
                        {
                            return false;
                        }
                        else
                        {
                            Acknowledge acknowledge;
                            if (!Acknowledge.Parse(response, out acknowledge))
                            {
                                return false;
                            }
                            else
                            {
                                if (acknowledge == null)
                                {
                                    return false;
                                }
                                else if (acknowledge.Header != Defination.Header)
                                {
                                    return false;
                                }
                                else if (acknowledge.Address != Defination.Address)
                                {
                                    return false;
                                }
                                else if (acknowledge.Identifier != Identifier.Acknowledge)
                                {
                                    return false;
                                }
                                else if (acknowledge.Confirmation != Confirmation.ReadyToTransfer)
                                {
                                    return false;
                                }
                                else if (!PRN0N1117.Port.Serial.Helper.Read(serialPort, 2000, 23, out response))
                                {
                                    return false;
                                }
                                else
                                {
                                    // A 23-byte packet that passes Parse has length field 23 - 9 =
                                    // 14, so Values holds 14 - 2 = 12 bytes and indexes 0 to 9
                                    // below are in range.
                                    if (response == null)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        PRN0N1117.Packet.Data data;
                                        if (!PRN0N1117.Packet.Data.Parse(response, out data))
                                        {
                                            return false;
                                        }
                                        else
                                        {
                                            if (data == null)
                                            {
                                                return false;
                                            }
                                            else if (data.Header != Defination.Header)
                                            {
                                                return false;
                                            }
                                            else if (data.Address != Defination.Address)
                                            {
                                                return false;
                                            }
                                            else if (data.Identifier != Identifier.EndOfData)
                                            {
                                                return false;
                                            }
                                            else if (data.Values == null)
                                            {
                                                return false;
                                            }
                                            else
                                            {
                                                // Number is rebuilt only here, so a run that fails
                                                // earlier keeps the previous value. Each of the
                                                // first ten bytes becomes one char with no text
                                                // decoding, so bytes 49,50 give "12". The last two
                                                // of the twelve values are not read.
                                                this.Number = "";
                                                for (int i = 0; i < 10; i++)
                                                {
                                                    this.Number += ((char)data.Values[i]).ToString();
                                                }
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // Closing has its own try, so an error while closing is printed instead of
                // escaping from finally.
                try
                {
                    if (serialPort != null && serialPort.IsOpen)
                    {
                        serialPort.Close();
                    }
                }
                catch (Exception ex2)
                {
                    Console.WriteLine(ex2.Message);
                }
                serialPort = null;
            }
            return false;
        }

        /// <summary>
        /// Checks Status every millisecond and blocks the calling thread until it reaches
        /// ExecutedSuccessfully or FailToExecute.
        /// </summary>
        public void Wait()
        {
            while (!this.Executed)
            {
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}
