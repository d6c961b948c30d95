/*
 * Checks that Threading.Timer raises Finished after a ten-second delay or interval with a count of
 * one, and that it keeps ticking when restarted right after Stop.
 */
using System.Threading;
using Xunit;

namespace PRN0N1117.Tests
{
    public class TimerTests
    {
        [Fact]
        public void DelayAndIntervalOfTenSecondsEnd()
        {
            Threading.Timer delayed = new Threading.Timer(10000, 0, 1L);
            Threading.Timer spaced = new Threading.Timer(0, 10000, 1L);
            CountdownEvent finished = new CountdownEvent(2);
            delayed.Finished += (sender, e) => finished.Signal();
            spaced.Finished += (sender, e) => finished.Signal();
            delayed.Start();
            spaced.Start();
            // Fifteen seconds leaves five seconds of slack over the ten-second wait for both
            // Finished events.
            bool ended = finished.Wait(15000);
            delayed.Stop();
            spaced.Stop();
            Assert.True(ended);
        }

        [Fact]
        public void StartRightAfterStop_KeepsTicking()
        {
            Threading.Timer timer = new Threading.Timer(10);
            int ticks = 0;
            timer.Tick += (sender, e) => Interlocked.Increment(ref ticks);
            timer.Start();
            timer.Stop();
            timer.Start();
            // More than five ticks within three seconds shows that the second Start took effect.
            bool ticking = SpinWait.SpinUntil(() => Volatile.Read(ref ticks) > 5, 3000);
            timer.Stop();
            Assert.True(ticking);
        }
    }
}
