/*
 * Checks the two ways TimerController reports a timer. CheckTimer reports an elapse once and is
 * then used up, while CheckTimerState stays true until ResetTimerState or a new StartTimer. Time
 * moves only through Update, using frames of the given milliseconds from GameHost.Frame. A stopped
 * timer never elapses and reports zero time left, and an unknown name reads false.
 */
using System;
using VALLALIN.Core.Timer;
using Xunit;

namespace VALLALIN.Tests
{
    public class TimerTests
    {
        [Fact]
        public void ElapsedTimerIsReportedOnceAndItsStateUntilReset()
        {
            var timers = new TimerController();
            timers.AddTimer("t", TimeSpan.FromMilliseconds(100));
            timers.StartTimer("t");

            // After 60 of the 100 ms the timer has not elapsed, and 40 ms are left.
            timers.Update(GameHost.Frame(60));
            Assert.False(timers.CheckTimer("t"));
            Assert.False(timers.CheckTimerState("t"));
            Assert.Equal(TimeSpan.FromMilliseconds(40), timers.TimerTimeLeft("t"));

            // Another 60 ms brings the total to 120 ms, and time left stops at zero instead of
            // going negative.
            timers.Update(GameHost.Frame(60));
            Assert.Equal(TimeSpan.Zero, timers.TimerTimeLeft("t"));
            // CheckTimer is true once and false on the next call, while CheckTimerState keeps
            // returning true.
            Assert.True(timers.CheckTimer("t"));
            Assert.False(timers.CheckTimer("t"));
            Assert.True(timers.CheckTimerState("t"));
            Assert.True(timers.CheckTimerState("t"));

            timers.ResetTimerState("t");
            Assert.False(timers.CheckTimerState("t"));
            timers.SetTimerState("t");
            Assert.True(timers.CheckTimerState("t"));

            // A new start clears the state and may run for another time.
            timers.StartTimer("t", TimeSpan.FromMilliseconds(300));
            Assert.False(timers.CheckTimerState("t"));
            // 200 of 300 ms is not enough; the next 100 ms reaches exactly 300, which counts as
            // elapsed.
            timers.Update(GameHost.Frame(200));
            Assert.False(timers.CheckTimerState("t"));
            timers.Update(GameHost.Frame(100));
            Assert.True(timers.CheckTimerState("t"));
        }

        [Fact]
        public void StoppedTimerNeverElapses()
        {
            var timers = new TimerController();
            timers.AddTimer("t", TimeSpan.FromMilliseconds(100));
            timers.StartTimer("t");
            timers.StopTimer("t");
            // Even 500 ms after StopTimer the state stays false and time left is zero.
            timers.Update(GameHost.Frame(500));

            Assert.False(timers.CheckTimerState("t"));
            Assert.Equal(TimeSpan.Zero, timers.TimerTimeLeft("t"));
            Assert.False(timers.CheckTimer("unknown"));
        }

        [Fact]
        public void PollingCheckTimerTicksEveryDuration()
        {
            var timers = new TimerController();
            timers.AddTimer("tick", TimeSpan.FromSeconds(1));
            int ticks = 0;
            // 100 frames of 100 ms make 10 s, but each check comes before its Update, so the
            // elapse at 10 s is never read; the ticks at 1 s through 9 s give 9.
            for (int frame = 0; frame < 100; frame++)
            {
                if (timers.CheckTimer("tick"))
                    ticks++;
                timers.Update(GameHost.Frame(100));
            }
            Assert.Equal(9, ticks);
        }
    }
}
