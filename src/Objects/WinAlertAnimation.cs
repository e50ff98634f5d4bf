/*
 * Shows a looping rotating glow behind a win: two copies of one texture, additively blended and
 * scaled by four, spin in opposite directions around a fixed point. Its texture comes from a
 * separate content manager named winalert, which StartLoading fills on a background thread and
 * UnLoadContent empties as a whole. Start enables drawing and fades the widget in. Update keeps
 * restarting a 20 second rotation so the spin never ends, and Stop hides the widget at once.
 */
using VALLALIN.Core.Animation;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Threading;

namespace VALLALIN.Objects
{
    public class WinAlertAnimation : Widget
    {
        private Texture2D texture;

        private bool enabled = false;
        public bool Enabled { get { return enabled; } }
        /// <summary>
        /// Static, so the flag is shared by all instances and reflects whichever instance last
        /// started or finished loading.
        /// </summary>
        private static bool isLoading = false;
        public static bool IsLoading { get { return isLoading; } }

        private TimeBasedAnimation rotAnimation = new TimeBasedAnimation();

        private Vector2 origin = Vector2.Zero;

        public WinAlertAnimation(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            // The texture is loaded through StartLoading into the winalert content manager created
            // on the next line.
            ManualLoading = true;
            manager.CreateContent("winalert", "Content");
        }

        public void StartLoading()
        {
            isLoading = true;
            manager.InGameLoading = true;
            // Loading runs on a new thread, and IsLoading and manager.InGameLoading stay true
            // until ThreadLoadingContent finishes.
            Thread thread = new Thread(ThreadLoadingContent);
            thread.Start();
        }

        public void ThreadLoadingContent()
        {
            ManualLoadContent(manager.ContentByName("winalert"));
            manager.InGameLoading = false;
            isLoading = false;
        }

        public void Start(bool withParticles)
        {
            enabled = true;
            rotAnimation.Start(TimeSpan.FromSeconds(20), 1);
            FadeInTransition(TimeSpan.FromMilliseconds(300));
        }

        public void Stop()
        {
            enabled = false;
            rotAnimation.Stop();
            Visible = false;
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                texture = content.Load<Texture2D>("Textures/WinAlertGlow");
                // The origin is the texture's center, computed with integer division, so rotation
                // spins the glow in place.
                origin = new Vector2(texture.Width / 2, texture.Height / 2);
            }
        }

        public override void UnLoadContent()
        {
            texture = null;
            // Unload all resources specific to the contents folder
            manager.ContentByName("winalert").Unload();
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                rotAnimation.Update(gameTime);
                // When a 20 second cycle ends it is started again, so the rotation loops for as
                // long as the widget is enabled.
                if (!rotAnimation.Enabled)
                {
                    rotAnimation.Start(TimeSpan.FromSeconds(20), 1);
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                try
                {
                    // The angle is a full turn scaled by the animation position; for example, at
                    // 0.25 this copy is at 90 degrees and the next one is at -90.
                    spriteBatch.Draw(
                        texture,
                        new Vector2(400, 240),
                        null,
                        FadeColor,
                        MathHelper.ToRadians(360) * rotAnimation.Position,
                        origin,
                        4,
                        SpriteEffects.None,
                        0);

                    spriteBatch.Draw(
                        texture,
                        new Vector2(400, 240),
                        null,
                        FadeColor,
                        MathHelper.ToRadians(-360) * rotAnimation.Position,
                        origin,
                        4,
                        SpriteEffects.None,
                        0);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }
    }
}
