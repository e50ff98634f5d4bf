/*
 * Blinks a symbol between its high-detail and low-detail textures while enabled. State 0 shows the
 * high texture for 300 ms and state 1 shows the low texture for 400 ms. Update alternates between
 * them with no end until Enabled is set false. Unlike the scale animations, every assignment of
 * true restarts the cycle at state 0, even when the animation is already running. Update and Draw
 * both also need the inherited animation flag to be true.
 */
#region Using Directives

using System;

using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Timer;
using VALLALIN.Logic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace VALLALIN.Objects
{
    public class SymbolTowerAnimation : SlotAnimation
    {
        #region Fields

        private Texture2D textureA;
        private Texture2D textureB;
        private SimpleTimer timer = new SimpleTimer();
        private int state = -1;
        private SlotSymbol symbol;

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
                // No check for an unchanged value here, so repeating true cuts the current phase
                // short and begins again with 300 ms on the high texture.
                if (value)
                {
                    timer.Start(TimeSpan.FromMilliseconds(300));
                    state = 0;
                }
                else
                {
                    timer.Stop();
                    state = -1;
                }

                base.Enabled = value;
            }
        }

        #endregion

        #region Initialization

        public SymbolTowerAnimation(SlotSymbol symbol)
            : base(0)
        {
            this.symbol = symbol;
        }

        #endregion

        #region Implementation

        public override void LoadContent(ContentManager content)
        {
            // textureA is the high-detail version, which Draw shows in state 0; textureB is the
            // low-detail one, shown in state 1.
            textureA = content.Load<Texture2D>("Symbols/High/" + SlotInfo.SlotSymbolName(symbol));
            textureB = content.Load<Texture2D>("Symbols/Low/" + SlotInfo.SlotSymbolName(symbol));
        }

        public override void ReleaseContent()
        {
            textureA = null;
            textureB = null;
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
                            state = 1;
                            timer.Start(TimeSpan.FromMilliseconds(400));
                        }
                        break;
                    case 1:
                        if (!UpdateTimer(gameTime))
                        {
                            // Returning to state 0 makes the blink repeat without end.
                            state = 0;
                            timer.Start(TimeSpan.FromMilliseconds(300));
                        }
                        break;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch)
        {
            if (Enabled && animation)
            {
                if (batch)
                    spriteBatch.Begin();

                try
                {
                    // While enabled, state is always 0 or 1, so the else branch draws the low
                    // texture only in state 1.
                    if (state == 0)
                        spriteBatch.Draw(textureA, drawPosition, Color.White);
                    else
                        spriteBatch.Draw(textureB, drawPosition, Color.White);
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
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
