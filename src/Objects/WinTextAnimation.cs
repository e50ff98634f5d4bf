/*
 * Runs the win banner: a text strip slides down into place, flashing side borders slide in from
 * both edges, and coin and star particle effects play around it. The win type picks both the row
 * of the text texture that is shown and how fast the borders flash. Content comes from the content
 * manager named winanimation through BeginLoading, which also loads the two particle effects.
 * Start needs that content already loaded, and Update and Draw drive the whole display each frame.
 */
using VALLALIN.Core;
using VALLALIN.Core.Animation;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Particles;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Timer;
using VALLALIN.Core.UI;
using VALLALIN.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace VALLALIN.Objects
{
    public class WinTextAnimation : Widget
    {
        private Texture2D texture;
        private Texture2D textureBk;
        private Texture2D textureBorder;

        private WinTextType winType = WinTextType.BigWin;
        private Vector2 position;
        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        private Vector2 destPosition = Vector2.Zero;
        private Vector2 startPosition = Vector2.Zero;

        private TimeBasedAnimation aniTrans = new TimeBasedAnimation();

        /// <summary>
        /// Flash period for the border: 400 ms for BigWin, 200 ms for SuperBigWin and 60 ms for
        /// every other type. The border frames swap once per period.
        /// </summary>
        protected TimeSpan StateInterval
        {
            get
            {
                switch (winType)
                {
                    case WinTextType.BigWin: return TimeSpan.FromMilliseconds(400);
                    case WinTextType.SuperBigWin: return TimeSpan.FromMilliseconds(200);

                    default: return TimeSpan.FromMilliseconds(60);

                }
            }
        }

        private SimpleTimer timerState = new SimpleTimer();

        private bool borderState = false;
        private bool enabled = false;

        private CoinRainParticleEffects coins;
        private WinStarRainParticleEffects stars;

        /// <summary>
        /// Volatile and static, so one flag is shared by all instances and is read without caching
        /// across threads.
        /// </summary>
        public volatile static bool IsLoading = false;

        public WinTextAnimation(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            coins = new CoinRainParticleEffects(manager, this);
            stars = new WinStarRainParticleEffects(manager, this);
        }
        
        public void Start(WinTextType t)
        {
            winType = t;

            // Centers the texture across the screen using integer division; for example, a screen
            // 800 wide and a texture 300 wide give X 250. The texture must already be loaded here.
            destPosition = new Vector2(manager.ScreenRect.Width / 2 - texture.Width / 2, 4);
            // The banner starts at Y -68 and slides to Y 4 over 200 ms.
            startPosition = new Vector2(destPosition.X, -68);
            Position = startPosition;
            aniTrans.Start(TimeSpan.FromMilliseconds(200), 1);

            borderState = false;
            timerState.Start(StateInterval);

            enabled = true;
            coins.Start();
            stars.Start();
            FadeInTransition(TimeSpan.FromMilliseconds(100));
        }

        public void Stop()
        {
            // Calling Stop while the widget is hidden has no effect.
            if (Visible)
            {
                stars.Stop();
                coins.Stop();
                enabled = false;
                aniTrans.Stop();
                FadeOutTransition(TimeSpan.FromMilliseconds(100));
            }
        }

        public void BeginLoading()
        {
            manager.InGameLoading = true;
            IsLoading = true;
            // ThreadLoadContent is called directly here, so loading finishes on the calling thread
            // before this method returns.
            ThreadLoadContent();
        }

        protected void ThreadLoadContent()
        {
            ContentManager content = manager.ContentByName("winanimation");

            ManualLoadContent(content);
            coins.LoadContent(content);
            stars.LoadContent(content);

            manager.InGameLoading = false;
            IsLoading = false;
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Textures/Win/WinText");
            textureBk = content.Load<Texture2D>("Textures/Win/wintextbk");
            textureBorder = content.Load<Texture2D>("Textures/Win/winborder");

            coins.UnLoadContent();
            stars.UnLoadContent();

            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            texture = null;
            textureBk = null;
            textureBorder = null;

            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                coins.Update(gameTime);
                stars.Update(gameTime);

                timerState.Update(gameTime);
                if (!timerState.Enabled)
                {
                    // Each time the timer runs out, the border frame swaps and the timer restarts
                    // with the current interval.
                    borderState = !borderState;
                    timerState.Start(StateInterval);
                }

                if (aniTrans.Enabled)
                {
                    aniTrans.Update(gameTime);
                    // SmoothStep eases both axes between the start and destination positions as
                    // aniTrans.Position advances.
                    position.X = MathHelper.SmoothStep(startPosition.X, destPosition.X, aniTrans.Position);
                    position.Y = MathHelper.SmoothStep(startPosition.Y, destPosition.Y, aniTrans.Position);
                }
                else
                {
                    // After the slide ends, the banner is held at its destination.
                    Position = destPosition;
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            try
            {
                // The left border moves from X -108 at animation position 0 to X 0 at 1, while the
                // mirrored right border moves from X 800 to X 692.
                spriteBatch.Draw(
                    textureBorder,
                    new Vector2(-108 + 108 * aniTrans.Position, 0),
                    BorderSourceRect,
                    FadeColor,
                    0,
                    Vector2.Zero,
                    1.0f,
                    SpriteEffects.None,
                    0);

                spriteBatch.Draw(
                    textureBorder,
                    new Vector2(800 - 108 * aniTrans.Position, 0),
                    BorderSourceRect,
                    FadeColor,
                    0,
                    Vector2.Zero,
                    1.0f,
                    SpriteEffects.FlipHorizontally,
                    0);

                // Coins are drawn before the text so the text stays on top; stars go into a
                // second, additive batch.
                coins.Draw(spriteBatch);
                
                spriteBatch.Draw(texture, Position, SourceRect(winType), FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            try
            {
                stars.Draw(spriteBatch);
            }
            finally
            {
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Draws the full background texture at the origin in its own batch. Draw does not call it,
        /// so the owner decides when the background appears.
        /// </summary>
        public void DrawBk(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            try
            {
                spriteBatch.Draw(
                    textureBk,
                    Vector2.Zero,
                    FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected Rectangle SourceRect(WinTextType type)
        {
            // Each win type owns a 64 pixel row of the text texture; for example, an enum value of
            // 2 selects rows 128 to 191.
            return new Rectangle(0, ((int)type) * 64, texture.Width, 64);
        }

        protected Rectangle BorderSourceRect
        {
            get
            {
                // Each border frame is 108 by 421 pixels, and the second frame sits directly to
                // its right, chosen when borderState is true.
                Rectangle rect = new Rectangle(0, 0, (108), (421));
                if (borderState) rect.Offset(108, 0);

                return rect;
            }
        }
    }
}
