using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using VALLALIN.Core.Interfaces;

namespace VALLALIN.Core.Timer
{
    /// <summary>
    /// The manager's named timers. A timer counts down from StartTimer; when it runs out it stops
    /// and both flags are set: the elapsed flag that CheckTimer hands out once, and the state flag
    /// that CheckTimerState reports until ResetTimerState or the next StartTimer. CheckTimer on a
    /// timer that is not running starts it with its default duration (leaving the state flag as
    /// it is), so polling CheckTimer gives a tick about every duration.
    /// </summary>
    internal class TimerController : ITimerController
    {
        private class NamedTimer
        {
            public TimeSpan Duration;
            public TimeSpan TimeLeft;
            public bool Running;
            public bool Elapsed;
            public bool State;
        }

        private Dictionary<string, NamedTimer> timers = new Dictionary<string, NamedTimer>();

        public void AddTimer(string name, TimeSpan duration)
        {
            lock (timers)
            {
                NamedTimer timer;
                if (timers.TryGetValue(name, out timer))
                    timer.Duration = duration;
                else
                    timers.Add(name, new NamedTimer() { Duration = duration });
            }
        }

        public void RemoveTimer(string name)
        {
            lock (timers)
                timers.Remove(name);
        }

        public void StartTimer(string name)
        {
            NamedTimer timer = Find(name);
            if (timer != null)
                Start(timer, timer.Duration);
        }

        public void StartTimer(string name, TimeSpan time)
        {
            NamedTimer timer = Find(name);
            if (timer != null)
                Start(timer, time);
        }

        public void StopTimer(string name)
        {
            NamedTimer timer = Find(name);
            if (timer != null)
            {
                timer.Running = false;
                timer.Elapsed = false;
            }
        }

        public bool CheckTimerState(string name)
        {
            NamedTimer timer = Find(name);
            return timer != null && timer.State;
        }

        public bool CheckTimer(string name)
        {
            NamedTimer timer = Find(name);
            if (timer == null)
                return false;

            if (timer.Elapsed)
            {
                timer.Elapsed = false;
                return true;
            }

            if (!timer.Running)
            {
                timer.TimeLeft = timer.Duration;
                timer.Running = true;
            }

            return false;
        }

        public void ResetTimerState(string name)
        {
            NamedTimer timer = Find(name);
            if (timer != null)
                timer.State = false;
        }

        public void SetTimerState(string name)
        {
            NamedTimer timer = Find(name);
            if (timer != null)
                timer.State = true;
        }

        public TimeSpan TimerTimeLeft(string name)
        {
            NamedTimer timer = Find(name);
            return timer != null && timer.Running ? timer.TimeLeft : TimeSpan.Zero;
        }

        /// <summary>
        /// Counts every running timer down by the frame time; the widget manager calls it once per
        /// frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            lock (timers)
            {
                foreach (NamedTimer timer in timers.Values)
                {
                    if (!timer.Running)
                        continue;

                    timer.TimeLeft -= gameTime.ElapsedGameTime;
                    if (timer.TimeLeft <= TimeSpan.Zero)
                    {
                        timer.TimeLeft = TimeSpan.Zero;
                        timer.Running = false;
                        timer.Elapsed = true;
                        timer.State = true;
                    }
                }
            }
        }

        private void Start(NamedTimer timer, TimeSpan time)
        {
            timer.TimeLeft = time;
            timer.Running = true;
            timer.Elapsed = false;
            timer.State = false;
        }

        private NamedTimer Find(string name)
        {
            NamedTimer timer;
            lock (timers)
                timers.TryGetValue(name, out timer);
            return timer;
        }
    }
}
