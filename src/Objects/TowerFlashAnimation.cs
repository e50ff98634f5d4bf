/*
 * Fades a tower flash texture in and out and raises an event at each of two points. PlayAnimation
 * starts it only when idle. Update then fades in over 200 ms, raises OnTransform at full
 * brightness, holds for 300 ms, fades out over 200 ms, raises OnFinished, and turns itself off on
 * the following call. Draw scales the texture colour by the current fade, so LoadContent must run
 * before the first Draw.
 */
#region Using Directives

using System;

using VALLALIN.Core.Animation;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Timer;
using VALLALIN.Logic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace VALLALIN.Objects
{
    public class TowerFlashAnimation
    {
        #region Events

        public event EventHandler OnTransform;
        public event EventHandler OnFinished;

        #endregion

        #region Fields

        private int state = -1;
        private TimeBasedAnimation timer = new TimeBasedAnimation();
        private Texture2D textureFlash;
        private bool enabled;
        /// <summary>
        /// Brightness factor, 0 for invisible up to 1 for full.
        /// </summary>
        private float fade;

        #endregion

        #region Implementation

        public void PlayAnimation()
        {
            // A call while a flash is running, or during its last frame, is ignored, so a flash
            // cannot be restarted midway.
            if (!enabled && state == -1)
            {
                fade = 0;

                state = 0;
                enabled = true;                
                timer.Start(TimeSpan.FromMilliseconds(200), 1);
            }
        }

        public void LoadContent(ContentManager content)
        {
            textureFlash = content.Load<Texture2D>("Textures/Tower/TowerFlash");
        }

        public void UnloadContent()
        {
            textureFlash = null;
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 drawPos, bool batch)
        {
            if (enabled)
            {
                if (batch)
                    spriteBatch.Begin();

                try
                {
                    // Color.White * fade scales every channel, so a fade of 0.25 draws a
                    // quarter-strength flash.
                    spriteBatch.Draw(textureFlash, drawPos, Color.White * fade);
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                switch (state)
                {
                    case 0:
                        if (!UpdateTimer(gameTime))
                        {
                            // fade, state and the hold timer are all set before OnTransform is
                            // raised, so a handler sees the hold phase already under way.
                            fade = 1;

                            state = 1;
                            timer.Start(TimeSpan.FromMilliseconds(300), 1);

                            if (OnTransform != null)
                                OnTransform(this, EventArgs.Empty);
                        }
                        else
                        {
                            // Fade-in follows timer progress.
                            fade = timer.Position;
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
                            fade = 0;

                            state = 3;
                            if (OnFinished != null)
                                OnFinished(this, EventArgs.Empty);
                        }
                        else
                        {
                            // Fade-out mirrors the fade-in; Position 0.25 gives 0.75.
                            fade = 1 - timer.Position;
                        }
                        break;
                    // One more Update must pass before PlayAnimation accepts a new start.
                    case 3:
                        state = -1;
                        enabled = false;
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
