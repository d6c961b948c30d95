/*
 * Sends one open-relay command over a serial port and checks the reply. Execute opens its own port
 * and writes a command packet whose three parameter bytes are the relay and the delay. It then
 * reads exactly 12 bytes and parses them as an acknowledgement. Success needs a reply that
 * round-trips through Acknowledge.Parse, echoes the fixed header and address, is typed Acknowledge
 * and confirms CommadExecutionComplete. Any other outcome, including an exception, returns false,
 * and the port is closed in finally in every case.
 */
using PRN0N1117.Packet;
using PRN0N1117.Port.Serial;
using System;
using System.IO.Ports;

namespace PRN0N1117.Command
{
    internal class Open : ICommand
    {
        public byte Relay
        {
            get;
            set;
        }

        public ushort Delay
        {
            get;
            set;
        }

        public Open(byte Relay, ushort Delay)
        {
            this.Relay = Relay;
            this.Delay = Delay;
        }

        public bool Execute(string Port, int BaudRate)
        {
            SerialPort serialPort = null;
            try
            {
                serialPort = new SerialPort(Port, BaudRate);
                serialPort.Open();
                // Delay is split big-endian into two bytes. Example: Relay 1, Delay 500 gives
                // parameters 1, 1, 244, a length field of 6, checksum 1+0+6+2+1+1+244 = 255 and a
                // 15-byte packet.
                byte[] parameters = new byte[]
                {
                    this.Relay,
                    (byte)(this.Delay >> 8),
                    (byte)this.Delay
                };
                PRN0N1117.Packet.Command command = new PRN0N1117.Packet.Command(Defination.Header, Defination.Address, Identifier.Command, Instruction.Open, parameters);
                byte[] Buffer;
                command.ToArray(out Buffer);
                if (!PRN0N1117.Port.Serial.Helper.Write(serialPort, 2000, Buffer))
                {
                    return false;
                }
                else
                {
                    byte[] response;
                    // 12 bytes is an acknowledgement with no parameters: 10 fixed bytes up to the
                    // confirmation, plus 2 checksum bytes. Read waits up to 2000 ms and fails if
                    // fewer arrive.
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
                                else if (acknowledge.Confirmation != Confirmation.CommadExecutionComplete)
                                {
                                    return false;
                                }
                                else
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a port that will not open, are only printed, and the method
                // falls through to return false after finally closes the port.
                Console.WriteLine(ex.Message);
            }
            finally
            {
                if (serialPort != null && serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                serialPort = null;
            }
            return false;
        }
    }
}
