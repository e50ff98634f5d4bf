/*
 * Fades a high-detail symbol texture over its low-detail version through a fixed 15-step alpha
 * curve. LoadContent loads both textures for the given name from Symbols/Low and Symbols/High and
 * marks the animation loaded. Draw picks the overlay alpha by the inherited animationIndex, with
 * the frame rate set to 30 here. Update also steps a distance value through a short bounce
 * sequence, which any assignment to Enabled restarts.
 */
#region Using Directives

using System;

using VALLALIN.Core.SpriteBatchExt;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace VALLALIN.Objects
{
    public class SymbolGlowScaleAnimation : SlotAnimation
    {
        #region Fields

        private Texture2D textureA;
        private Texture2D textureB;
        private string name;
        private bool stop;
        private int distance;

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
                // Resetting distance and stop on every assignment restarts the bounce sequence
                // from 16.
                base.Enabled = value;

                distance = 16;
                stop = false;
            }
        }

        #endregion

        #region Initialization

        public SymbolGlowScaleAnimation(String name)
            : base(15)
        {
            this.name = name;

            Type = AnimationType.RunOnce;

            distance = 16;
            animationFramesPerSecond = 30;
        }

        #endregion

        #region Implementation

        public override void LoadContent(ContentManager content)
        {
            textureA = content.Load<Texture2D>("Symbols/Low/" + name);
            textureB = content.Load<Texture2D>("Symbols/High/" + name);

            // Mark as Loaded 
            isLoaded = true;
        }

        public override void ReleaseContent()
        {
            // Unload the textures
            textureA = null;
            textureB = null;

            base.ReleaseContent();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Starting at 16, successive calls give 8, then 0, which turns into -4 with stop set,
            // then -2, then 0. The value stays at 0 after that because stop is already true.
            if (distance > 0)
                distance -= 8;
            if (distance < 0 && stop)
                distance += 2; 
            if (distance == 0 && !stop)
            {
                distance = -4;
                stop = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch)
        {
            if (Enabled && animationIndex >= 0)
            {
                if (batch)
                    spriteBatch.Begin();

                try
                {
                    // animationIndex must stay within 0..14, the range of transFrameMap.
                    float alpha = transFrameMap[animationIndex];

                    // Fixed 138 by 128 destination, so both textures are stretched to that size
                    // whatever their own size is.
                    Rectangle rect = new Rectangle((int)drawPosition.X, (int)drawPosition.Y, 138, 128);
                    spriteBatch.Draw(textureA, rect, Color.White);
                    // All four channels get alpha; for example 0.4 draws the high texture at 40
                    // percent over the opaque low one.
                    spriteBatch.Draw(textureB, rect, new Color(alpha, alpha, alpha, alpha));
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }
            }
        }

        /// <summary>
        /// Draws the srcRect part of both textures at their own size, with the same alpha blend as
        /// the other overload.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, Rectangle srcRect, Color fadeColor, bool batch)
        {
            if (Enabled && animationIndex >= 0)
            {
                if (batch)
                    spriteBatch.Begin();

                try
                {
                    float alpha = transFrameMap[animationIndex];

                    spriteBatch.Draw(textureA, drawPosition, srcRect, Color.White);
                    spriteBatch.Draw(textureB, drawPosition, srcRect, new Color(alpha, alpha, alpha, alpha));
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }
            }
        }

        #endregion

        #region Constant Definition

        /// <summary>
        /// Alpha per frame: rises to 1.0 by frame 4, holds through frame 6 and falls back to 0 by
        /// frame 14. Its 15 entries match the count passed to the base constructor.
        /// </summary>
        private static float[] transFrameMap = new float[] { 
													0.0f, 0.4f, 0.7f, 0.9f, 1.0f, 1.0f, 
													1.0f,
													0.9f, 0.8f, 0.7f, 0.5f, 0.4f,  0.2f, 0.1f, 0.0f 
												};

        private static int[] transScaleFrameMap = new int[] { 
													0,1,2,3,4,5,6, 
													7,8,9,9,8,7,6,5,4,3,2,1, 
													0
												};

        #endregion
    }
}
