using PRN0N1117.Packet;
using PRN0N1117.Port.Serial;
using System;
using System.IO.Ports;
using System.Threading;

namespace PRN0N1117.Command
{
    /// <summary>
    /// Reads the last card from the reader in two phases: an acknowledgement with ReadyToTransfer,
    /// then a 23-byte EndOfData frame.
    /// </summary>
    internal class UpCard : ICommand
    {
        public CommandStatus Status
        {
            get;
            set;
        }

        public bool Executed
        {
            get
            {
                // Status is never set by Execute, so Wait returns only after something else sets a
                // terminal status.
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
            bool result;
            try
            {
                serialPort = new SerialPort(Port, BaudRate);
                serialPort.Open();
                PRN0N1117.Packet.Command command = new PRN0N1117.Packet.Command(Defination.Header, Defination.Address, Identifier.Command, Instruction.UpCard, null);
                byte[] Buffer;
                command.ToArray(out Buffer);
                if (!PRN0N1117.Port.Serial.Helper.Write(serialPort, 2000, Buffer))
                {
                    result = false;
                }
                else
                {
                    byte[] response;
                    // Ready and NoCard share the code 3, so an empty reader still goes on to wait
                    // up to 2 s for the data frame.
                    if (!PRN0N1117.Port.Serial.Helper.Read(serialPort, 2000, 12, out response))
                    {
                        result = false;
                    }
                    else
                    {
                        if (response == null)
                        {
                            result = false;
                        }
                        else
                        {
                            Acknowledge acknowledge;
                            if (!Acknowledge.Parse(response, out acknowledge))
                            {
                                result = false;
                            }
                            else
                            {
                                if (acknowledge == null)
                                {
                                    result = false;
                                }
                                else if (!(acknowledge.Header == Defination.Header))
                                {
                                    result = false;
                                }
                                else if (!(acknowledge.Address == Defination.Address))
                                {
                                    result = false;
                                }
                                else if (!(acknowledge.Identifier == Identifier.Acknowledge))
                                {
                                    result = false;
                                }
                                else if (!(acknowledge.Confirmation == Confirmation.ReadyToTransfer))
                                {
                                    result = false;
                                }
                                else if (!PRN0N1117.Port.Serial.Helper.Read(serialPort, 2000, 23, out response))
                                {
                                    result = false;
                                }
                                else
                                {
                                    if (response == null)
                                    {
                                        result = false;
                                    }
                                    else
                                    {
                                        PRN0N1117.Packet.Data data;
                                        if (!PRN0N1117.Packet.Data.Parse(response, out data))
                                        {
                                            result = false;
                                        }
                                        else
                                        {
                                            if (data == null)
                                            {
                                                result = false;
                                            }
                                            else if (!(data.Header == Defination.Header))
                                            {
                                                result = false;
                                            }
                                            else if (!(data.Address == Defination.Address))
                                            {
                                                result = false;
                                            }
                                            else if (!(data.Identifier == Identifier.EndOfData))
                                            {
                                                result = false;
                                            }
                                            else if (data.Values == null)
                                            {
                                                result = false;
                                            }
                                            else
                                            {
                                                this.Number = "";
                                                // Each of the first ten bytes becomes one character
                                                // by its code, so ASCII digits give the card string.
                                                // Fewer values throw, and the catch makes the result
                                                // false.
                                                for (int i = 0; i < 10; i++)
                                                {
                                                    this.Number += ((char)data.Values[i]).ToString();
                                                }
                                                result = true;
                                            }
                                        }
                                    }
                                    return result;
                                }
                            }
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // Close is wrapped separately, so a failing close does not hide the result already
                // being returned.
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
            result = false;
            return result;
        }

        public void Wait()
        {
            while (!this.Executed)
            {
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}
