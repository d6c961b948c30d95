/*
 * Runs a reader loop on two timer threads that share one queue of Statments. Timer2 adds an UPLOAD
 * statement every second and Open adds an OPEN one. Timer1 takes the oldest statement 30 ms after
 * its previous tick ends and runs it as a serial exchange. A number read by UPLOAD raises
 * CardReceived only if it is in Cards, which Load reads from the Destention file. Serial exchanges
 * start only from Timer1's thread, and each opens and closes the port itself.
 */
using System;
using System.Collections.Generic;

namespace PRN0N1117
{
    public class SDK
    {
        public string Port
        {
            get;
            set;
        }

        public int BaudRate
        {
            get;
            set;
        }

        public byte ReadTime
        {
            get;
            set;
        }

        private DateTime ReadDateTime
        {
            get;
            set;
        }

        public string CardSourceFile
        {
            get;
            set;
        }

        private string Destention
        {
            get;
            set;
        }

        /// <summary>
        /// Null until Load runs, and null again when the file has no rows or cannot be read. While
        /// it is null, no CardReceived is raised.
        /// </summary>
        public List<string> Cards
        {
            get;
            set;
        }

        public event EventHandler<CardEventArgs> CardReceived;

        private Threading.Timer Timer1
        {
            get;
            set;
        }

        private Threading.Timer Timer2
        {
            get;
            set;
        }

        /// <summary>
        /// Timer2 and Open add to this list while Timer1 removes from it, each under a lock on it.
        /// </summary>
        private List<Statment> Statments
        {
            get;
            set;
        }

        /// <summary>
        /// Counts failures since the last successful upload or OPEN, and is touched only from
        /// Timer1's thread.
        /// </summary>
        private int ErrorCount = 0;

        public SDK(string Port, int BaudRate, byte ReadTime, string Destention)
        {
            this.ReadTime = ReadTime;
            this.ReadDateTime = DateTime.Now;
            this.Port = Port;
            this.BaudRate = BaudRate;
            this.Destention = Destention;
            this.Statments = new List<Statment>();
        }

        public void Load()
        {
            // Replaces Cards with a fresh list, so numbers added to the file by Upload match only
            // after Load runs again.
            this.Cards = Card.GetList(this.Destention);
        }

        public bool Upload(string Source)
        {
            return Card.Copy(this.Destention, Source);
        }

        public void Start()
        {
            // Each timer is created only when absent, so a second Start while running does
            // nothing.
            if (this.Timer1 == null)
            {
                // Both arguments are int, so the (Delay, Interval) constructor is chosen: no
                // initial delay, 30 ms from the end of one tick to the next, and Count 0, which
                // never ends.
                this.Timer1 = new Threading.Timer(0, 30);
                this.Timer1.Tick += this.Timer1_Tick;
                this.Timer1.Finished += this.Timer1_Finished;
                this.Timer1.Start();
            }
            if (this.Timer2 == null)
            {
                // Adds one UPLOAD per second, whether or not Timer1 has taken the earlier ones.
                this.Timer2 = new Threading.Timer(0, 1000);
                this.Timer2.Tick += this.Timer2_Tick;
                this.Timer2.Finished += this.Timer2_Finished;
                this.Timer2.Start();
            }
        }

        /// <summary>
        /// Stop only sets a flag and lets the timers go, so Start can create new ones at once. Each
        /// old timer thread ends after its current wait.
        /// </summary>
        public void Stop()
        {
            if (this.Timer1 != null)
            {
                this.Timer1.Stop();
                this.Timer1 = null;
            }
            if (this.Timer2 != null)
            {
                this.Timer2.Stop();
                this.Timer2 = null;
            }
        }

        public void Open(byte Relay, ushort Delay)
        {
            // Relay is stored as byte and Delay as ushort, matching the unboxing casts in
            // Timer1_Tick, where any other stored type would throw.
            Statment statment = new Statment("OPEN");
            statment.Add("RELAY", Relay);
            statment.Add("DELAY", Delay);
            lock (this.Statments)
            {
                this.Statments.Add(statment);
            }
        }

        private void Timer1_Tick(object sender, Threading.TimerEventArgs e)
        {
            // Count is first checked without the lock to skip locking on an empty queue. It is
            // checked again inside the lock, as another thread may change it in between.
            if (this.Statments.Count > 0)
            {
                Statment statment = null;
                lock (this.Statments)
                {
                    if (this.Statments.Count > 0)
                    {
                        statment = this.Statments[0];
                        this.Statments.RemoveAt(0);
                    }
                }
                if (statment != null)
                {
                    if (statment.Name == "UPLOAD")
                    {
                        string number;
                        if (Helper.UploadCard(this.Port, this.BaudRate, out number))
                        {
                            // Handlers run on Timer1's thread, and the number must equal a loaded
                            // entry as an exact string.
                            if (number != null && this.CardReceived != null && this.Cards != null && this.Cards.IndexOf(number) >= 0)
                            {
                                this.CardReceived(this, new CardEventArgs(number));
                            }
                            this.ErrorCount = 0;
                        }
                        else
                        {
                            this.ErrorCount++;
                        }
                    }
                    else if (statment.Name == "OPEN")
                    {
                        // OPEN resets the counter before running and does not look at the result
                        // of Open.
                        this.ErrorCount = 0;
                        Helper.Open(this.Port, this.BaudRate, (byte)statment.GetValue("RELAY"), (ushort)statment.GetValue("DELAY"));
                    }
                    else
                    {
                        this.ErrorCount++;
                    }
                    // After 10 failures in a row the whole queue is dropped, pending OPENs
                    // included. Example: ten UPLOADs with no reply bring the count to 10, clear
                    // the queue and reset it to 0.
                    if (this.ErrorCount == 10)
                    {
                        lock (this.Statments)
                        {
                            this.Statments.Clear();
                        }
                        this.ErrorCount = 0;
                    }
                }
            }
        }

        private void Timer1_Finished(object sender, EventArgs e)
        {
            // The check stops an old timer that ends after a Stop and Start from clearing the
            // newer timer stored here.
            if (this.Timer1 == sender)
            {
                this.Timer1 = null;
            }
        }

        private void Timer2_Tick(object sender, Threading.TimerEventArgs e)
        {
            lock (this.Statments)
            {
                this.Statments.Add(new Statment("UPLOAD"));
            }
        }

        private void Timer2_Finished(object sender, EventArgs e)
        {
            if (this.Timer2 == sender)
            {
                this.Timer2 = null;
            }
        }
    }
}
