/*
 * Carries the 1-based tick number from Timer.Run, which paused time does not advance.
 */
using System;

namespace PRN0N1117.Threading
{
    internal class TimerEventArgs : EventArgs
    {
        public long Step
        {
            get;
            set;
        }

        public TimerEventArgs(long Step)
        {
            this.Step = Step;
        }
    }
}
