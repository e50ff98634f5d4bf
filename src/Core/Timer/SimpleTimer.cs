/*
 * Counts a duration down by each frame's elapsed game time and clears Enabled once it is used up;
 * Start restarts it from the full duration even while running.
 */
using System;
using Microsoft.Xna.Framework;

namespace VALLALIN.Core.Timer
{
    /// <summary>
    /// One-shot timer: Enabled stays true from Start until the duration has passed.
    /// </summary>
    public class SimpleTimer
    {
        private TimeSpan timeLeft = TimeSpan.Zero;
        private bool enabled = false;

        public bool Enabled
        {
            get { return enabled; }
        }

        public void Start(TimeSpan duration)
        {
            timeLeft = duration;
            enabled = true;
        }

        public void Stop()
        {
            enabled = false;
        }

        public void Update(GameTime gameTime)
        {
            if (!enabled)
                return;

            // Overshoot is discarded: 300 ms in 16 ms frames ends on the 19th update.
            timeLeft -= gameTime.ElapsedGameTime;
            if (timeLeft <= TimeSpan.Zero)
            {
                timeLeft = TimeSpan.Zero;
                enabled = false;
            }
        }
    }
}
