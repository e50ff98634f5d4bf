/*
 * Pops a reel symbol up in scale and back down, drawing that symbol's texture from the slot
 * machine at the current Scale. Setting Enabled from false to true starts a 100 ms timer in state
 * 0. Update then walks states 0 to 5: a grow, two single-frame scale steps, a 600 ms hold, a 200
 * ms shrink back to 1.0 that calls DoOnFinished, and a last frame that disables the animation.
 * Update does nothing unless both Enabled and the inherited animation flag are true. Symbol must
 * be set before Draw runs.
 */
#region Using Directives

using System;

using VALLALIN.Core.Animation;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Timer;
using VALLALIN.Reels;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace VALLALIN.Objects
{
    public class SymbolScaleAnimation : SlotAnimation
    {
        #region Fields

        private TimeBasedAnimation timer = new TimeBasedAnimation();
        private int state = -1;
        private Slotmachine slotmachine;

        public Logic.SlotSymbol Symbol;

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
                // Only a real change of value starts or stops the timer; setting true while
                // already enabled leaves a running sequence alone.
                if (Enabled != value)
                {
                    if (value)
                    {
                        timer.Start(TimeSpan.FromMilliseconds(100), 1);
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

        public SymbolScaleAnimation(Slotmachine slotmachine)
            : base(0)
        {
            this.slotmachine = slotmachine;

            Width = 148;
            Height = 128;
        }

        #endregion

        #region Implementation

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch)
        {
            if (Enabled)
            {
                if (batch)
                    spriteBatch.Begin();

                try
                {
                    // Drawn at drawPosition plus the inherited scaleOffset, scaled by Scale about
                    // the texture's top-left corner.
                    spriteBatch.Draw(slotmachine.Texture_SlotSymbols[(int)Symbol], drawPosition + scaleOffset, null, Color.White, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (Enabled && animation)
            {
                switch (state)
                {
                    case 0:
                        if (!UpdateTimer(gameTime))
                        {
                            Scale = 1.3f;
                            state = 1;
                            timer.Start(TimeSpan.FromMilliseconds(600), 1);
                        }
                        else
                        {
                            // Grows with timer progress; Position 0.5 gives 1.2. When the timer
                            // expires, the scale is set to 1.3 instead.
                            Scale = 1.0f + 0.4f * timer.Position;
                        }
                        break;
                    case 1:
                        // States 1 and 2 each last a single Update, briefly showing 1.35 before
                        // settling at 1.3.
                        Scale = 1.35f;
                        state = 2;
                        break;
                    case 2:
                        Scale = 1.3f;
                        state = 3;
                        timer.Start(TimeSpan.FromMilliseconds(600), 1);
                        break;
                    case 3:
                        if (!UpdateTimer(gameTime))
                        {
                            // Reached once the 600 ms hold started in state 2 has run out.
                            state = 4;
                            timer.Start(TimeSpan.FromMilliseconds(200), 1);
                        }
                        break;
                    case 4:
                        if (!UpdateTimer(gameTime))
                        {
                            Scale = 1.0f;
                            state = 5;
                            // DoOnFinished is called one Update before Enabled turns false.
                            DoOnFinished();
                        }
                        else
                        {
                            // Shrinks from 1.3 toward 1.0; Position 0.5 gives 1.15.
                            Scale = 1.3f - 0.3f * timer.Position;
                        }
                        break;
                    case 5:
                        // Goes through the setter, which also stops the timer.
                        Enabled = false;
                        state = -1;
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
