/*
 * Draws a named glow texture stretched to 148 by 128 pixels, with an alpha taken from a 20-step
 * ramp that rises to full and falls back to zero. LoadContent loads the texture from
 * SlotAnimation/ and marks the animation loaded. Draw reads the alpha by the inherited
 * animationIndex, with the frame rate set to 35 here.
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
    public class WinAlertGlowAnimation : SlotAnimation
    {
        #region Fields

        private Texture2D texture;
        private String name;

        #endregion

        #region Initialization

        public WinAlertGlowAnimation(String name) 
            : base(20)
        {
            this.name = name;

            animationFramesPerSecond = 35;
        }

        #endregion

        #region Implementation

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("SlotAnimation/" + name);

            // Mark as Loaded 
            isLoaded = true;
        }

        public override void ReleaseContent()
        {
            // Unload the textures
            texture = null;

            base.ReleaseContent();
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch)
        {
            if (Enabled && animationIndex >= 0)
            {
                if (batch)
                    spriteBatch.Begin();

                try
                {
                    // animationIndex must stay within 0..19, the range of transFrameMap.
                    float alpha = transFrameMap[animationIndex];

                    // All four channels get the alpha, so frame 4 draws the glow at 40 percent
                    // strength.
                    spriteBatch.Draw(texture, new Rectangle((int)drawPosition.X, (int)drawPosition.Y, 148, 128), new Color(alpha, alpha, alpha, alpha));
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
        /// Its 20 entries match the count passed to the base constructor. Frame 9 is the peak at
        /// 1.0, and frames 0 and 19 are fully transparent.
        /// </summary>
        private static float[] transFrameMap = new float[] { 
													0, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.9f, 1.0f,
													0.9f, 0.8f, 0.7f, 0.6f, 0.5f, 0.4f, 0.3f, 0.2f, 0.1f, 0.0f };

        #endregion
    }
}
