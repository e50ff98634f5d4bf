using System;
using Microsoft.Xna.Framework;

namespace VALLALIN.Core.Animation
{
    /// <summary>
    /// A position that runs over a duration: from 0 to 1 with direction 1, from 1 to 0 with
    /// direction -1. Enabled is true while it runs and turns false when the end is reached.
    /// </summary>
    public class TimeBasedAnimation
    {
        private TimeSpan duration = TimeSpan.Zero;
        private int direction = 1;
        private float position = 0;
        private bool enabled = false;

        public bool Enabled
        {
            get { return enabled; }
        }

        public float Position
        {
            get { return position; }
        }

        /// <summary>
        /// A zero or negative duration jumps to the end at once.
        /// </summary>
        public void Start(TimeSpan duration, int direction)
        {
            this.duration = duration;
            this.direction = direction < 0 ? -1 : 1;

            if (duration <= TimeSpan.Zero)
            {
                position = this.direction > 0 ? 1 : 0;
                enabled = false;
            }
            else
            {
                position = this.direction > 0 ? 0 : 1;
                enabled = true;
            }
        }

        /// <summary>
        /// Stops where it is; Position keeps its value.
        /// </summary>
        public void Stop()
        {
            enabled = false;
        }

        public void Update(GameTime gameTime)
        {
            if (!enabled)
                return;

            position += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / duration.TotalMilliseconds) * direction;

            if (direction > 0 && position >= 1)
            {
                position = 1;
                enabled = false;
            }
            else if (direction < 0 && position <= 0)
            {
                position = 0;
                enabled = false;
            }
        }
    }
}
