/*
 * Plays the teaser movie inherited from SymbolMovieAnimation once and adds a short pulse in scale
 * on top of it. base.Update runs first on every call. The pulse then grows Scale from 1.0 to 1.2
 * over 20 ms, holds for 100 ms, shrinks back over 200 ms and ends in state -1 without disabling
 * the animation. As with the scale animation, only a real change of Enabled restarts or stops the
 * pulse.
 */
#region Using Directives

using System;

using VALLALIN.Core.Animation;
using VALLALIN.Core.Timer;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace VALLALIN.Objects
{
    public class SymbolScatterAnimation : SymbolMovieAnimation
    {
        #region Fields

        private TimeBasedAnimation timer = new TimeBasedAnimation();
        private int state = -1;

        #endregion

        #region Properties

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                if (Enabled != value)
                {
                    if (value)
                    {
                        timer.Start(TimeSpan.FromMilliseconds(20), 1);
                        state = 0;
                    }
                    else
                    {
                        timer.Stop();
                        state = -1;
                    }
                }

                base.Enabled = value;
            }
        }

        #endregion

        #region Initialization

        public SymbolScatterAnimation()
            : base("animation_teaser", 12, 15)
        {
            Width = 148;
            Height = 128;
            Type = AnimationType.RunOnce;
        }

        #endregion

        #region Implementation

        public override void Update(GameTime gameTime)
        {
            // The movie advances on every call, even after the pulse has ended.
            base.Update(gameTime);

            if (Enabled && animation)
            {
                switch (state)
                {
                    case 0:
                        if (!UpdateTimer(gameTime))
                        {
                            Scale = 1.2f;
                            state = 1;
                            timer.Start(TimeSpan.FromMilliseconds(100), 1);
                        }
                        else
                        {
                            // Position 0.5 gives 1.1; when the timer expires, the scale is set to
                            // the full 1.2.
                            Scale = 1.0f + 0.2f * timer.Position;
                        }                        
                        break;
                    case 1:
                        if (!UpdateTimer(gameTime))
                        {
                            state = 2;
                            timer.Start(TimeSpan.FromMilliseconds(200), 1);
                        }
                        break;
                    case 2:
                        if (!UpdateTimer(gameTime))
                        {
                            Scale = 1.0f;
                            // State -1 matches no case, so Scale stays at 1.0 until the next
                            // enable.
                            state = -1;
                        }
                        else
                        {
                            // Shrinks from 1.2; Position 0.25 gives 1.15.
                            Scale = 1.2f - 0.2f * timer.Position;
                        }
                        break;
                }
            }
        }

        protected bool UpdateTimer(GameTime gameTime)
        {
            timer.Update(gameTime);

            return timer.Enabled;
        }

        #endregion
    }
}
