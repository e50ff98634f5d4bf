using System;
using Microsoft.Xna.Framework;
using VALLALIN.Core.Interfaces;

namespace VALLALIN.Core.Widgets
{
    /// <summary>
    /// The blink shared by all blinking widgets. While enabled, State turns on and off every
    /// interval; StatePosition rises from 0 to 1 during the on phase and falls back during the
    /// off phase, so a drawer that scales by it fades smoothly.
    /// </summary>
    internal class BlinkState : IBlinkState
    {
        private static readonly TimeSpan interval = TimeSpan.FromMilliseconds(500);

        private bool enabled;
        private bool state;
        private TimeSpan elapsed = TimeSpan.Zero;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    // Every blink starts at the beginning of an on phase.
                    state = true;
                    elapsed = TimeSpan.Zero;
                }
            }
        }

        public bool State
        {
            get { return state; }
        }

        public float StatePosition
        {
            get
            {
                float position = (float)(elapsed.TotalMilliseconds / interval.TotalMilliseconds);
                return state ? position : 1 - position;
            }
        }

        public void Update(GameTime gameTime)
        {
            if (!enabled)
                return;

            elapsed += gameTime.ElapsedGameTime;
            while (elapsed >= interval)
            {
                elapsed -= interval;
                state = !state;
            }
        }
    }
}
