/*
 * Runs a repeating callback on its own thread. The thread raises Started, waits Delay
 * milliseconds, then loops: raise Tick with a 1-based step, wait Interval milliseconds, repeat. It
 * ends when Stop is called or after Count ticks. Every wait polls each millisecond and rechecks
 * Stoped, so Stop takes effect within about a millisecond, except while a Tick handler runs. At
 * the end the thread marks itself stopped, clears Thread and raises Finished on the timer thread.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace PRN0N1117.Threading
{
    internal class Timer
    {
        public Thread Thread
        {
            get;
            set;
        }

        /// <summary>
        /// 0 means tick without limit.
        /// </summary>
        private long Count
        {
            get;
            set;
        }

        private int Interval
        {
            get;
            set;
        }

        private int Delay
        {
            get;
            set;
        }

        private bool Paused
        {
            get;
            set;
        }

        private bool Stoped
        {
            get;
            set;
        }

        public event EventHandler Started;

        public event EventHandler<TimerEventArgs> Tick;

        public event EventHandler Finished;

        public Timer(int Interval)
        {
            this.Interval = Interval;
            this.Delay = 0;
            this.Count = 0L;
            this.Stoped = true;
        }

        public Timer(int Delay, int Interval)
        {
            this.Delay = Delay;
            this.Interval = Interval;
            this.Count = 0L;
            this.Stoped = true;
        }

        public Timer(int Interval, long Count)
        {
            this.Delay = 0;
            this.Interval = Interval;
            this.Count = Count;
            this.Stoped = true;
        }

        public Timer(int Delay, int Interval, long Count)
        {
            this.Delay = Delay;
            this.Interval = Interval;
            this.Count = Count;
            this.Stoped = true;
        }

        /// <summary>
        /// A finalizer that runs while the timer still counts as running sets the stop flag.
        /// </summary>
        ~Timer()
        {
            if (!this.Stoped)
            {
                this.Stop();
            }
        }

        /// <summary>
        /// A second Start while running only resumes it from a Pause. After a Stop, it waits for the
        /// thread to end and then begins a new one.
        /// </summary>
        public void Start()
        {
            Thread thread = this.Thread;
            // Joining the current thread would never return, so a Start made from the timer's own
            // thread skips the wait.
            if (thread != null && this.Stoped && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
            if (this.Thread == null)
            {
                this.Thread = new Thread(this.Run);
                this.Stoped = false;
                this.Paused = false;
                this.Thread.Start();
            }
            else
            {
                this.Paused = false;
            }
        }

        public void Stop()
        {
            // Only sets the flag. The loop exits at its next check and then raises Finished.
            this.Stoped = true;
        }

        public void Pause()
        {
            this.Paused = true;
        }

        private void Run()
        {
            if (this.Started != null)
            {
                this.Started(this, new EventArgs());
            }
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            // A Delay of 0 skips this wait.
            while (this.Delay > 0 && !this.Stoped && stopwatch.Elapsed.TotalMilliseconds < this.Delay)
            {
                Thread.Sleep(1);
            }
            stopwatch.Stop();
            long step = 1L;
            while (!this.Stoped)
            {
                // While paused, no Tick fires and step does not advance, but Stoped is still
                // checked each millisecond.
                if (this.Paused)
                {
                    Thread.Sleep(1);
                }
                else
                {
                    if (this.Tick != null)
                    {
                        this.Tick(this, new TimerEventArgs(step));
                    }
                    // The interval is timed from the end of the Tick handler, so the period is
                    // handler time plus Interval. Example: a 5 ms handler with Interval 30 ticks
                    // about every 35 ms.
                    stopwatch.Reset();
                    stopwatch.Start();
                    while (this.Interval > 0 && !this.Stoped && stopwatch.Elapsed.TotalMilliseconds < this.Interval)
                    {
                        Thread.Sleep(1);
                    }
                    stopwatch.Stop();
                    step += 1L;
                    // step counts ticks starting at 1. With Count 3, the loop breaks after the
                    // third tick.
                    if (this.Count > 0L && step > this.Count)
                    {
                        break;
                    }
                }
            }
            this.Stoped = true;
            this.Paused = true;
            // Thread is cleared before Finished, so a Finished handler that calls Start gets a new
            // thread.
            this.Thread = null;
            if (this.Finished != null)
            {
                this.Finished(this, new EventArgs());
            }
        }
    }
}
