/*
 * Blocking byte-level helpers over an already open SerialPort. Write sends a buffer and waits
 * until the output queue is empty. Both Read overloads poll BytesToRead every millisecond and
 * append one byte at a time. One stops at a byte count, the other collects until time runs out.
 * Exceptions are printed and reported as false.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace PRN0N1117.Port.Serial
{
    internal abstract class Helper
    {
        public static bool Write(SerialPort SerialPort, int TimeOut, byte[] Buffer)
        {
            try
            {
                SerialPort.WriteTimeout = TimeOut;
                SerialPort.Write(Buffer, 0, Buffer.Length);
                // Spins without sleeping until BytesToWrite reaches 0.
                while (SerialPort.BytesToWrite > 0)
                {
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        public static bool Read(SerialPort SerialPort, int TimeOut, int Length, out byte[] Buffer)
        {
            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                // A short ReadTimeout suffices because ReadByte is called only when BytesToRead
                // reports a waiting byte.
                SerialPort.ReadTimeout = 10;
                Buffer = null;
                // Elapsed time is taken modulo 10000 ms, so with TimeOut 2000 the loop ends once
                // 2000 ms have passed.
                while (stopwatch.Elapsed.TotalMilliseconds % 10000.0 < TimeOut)
                {
                    while (SerialPort.BytesToRead > 0)
                    {
                        Buffer = ((Buffer == null) ? new byte[0] : Buffer);
                        Array.Resize<byte>(ref Buffer, Buffer.Length + 1);
                        Buffer[Buffer.Length - 1] = (byte)SerialPort.ReadByte();
                        // Length counts down the bytes still wanted, and bytes beyond it stay in
                        // the port unread.
                        Length--;
                        if (Length == 0)
                        {
                            break;
                        }
                    }
                    if (Length == 0)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
                stopwatch.Stop();
                // Fewer than Length bytes by the deadline gives false and a null Buffer, never a
                // partial one.
                if (Length > 0)
                {
                    Buffer = null;
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            Buffer = null;
            return false;
        }

        public static bool Read(SerialPort SerialPort, int TimeOut, out byte[] Buffer)
        {
            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                SerialPort.ReadTimeout = 10;
                Buffer = null;
                // With no byte count this loop always runs for the whole TimeOut and then returns
                // true, with Buffer null if nothing arrived.
                while (stopwatch.Elapsed.TotalMilliseconds % 10000.0 < TimeOut)
                {
                    while (SerialPort.BytesToRead > 0)
                    {
                        Buffer = ((Buffer == null) ? new byte[0] : Buffer);
                        Array.Resize<byte>(ref Buffer, Buffer.Length + 1);
                        Buffer[Buffer.Length - 1] = (byte)SerialPort.ReadByte();
                    }
                    Thread.Sleep(1);
                }
                stopwatch.Stop();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            Buffer = null;
            return false;
        }
    }
}
