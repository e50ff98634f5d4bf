using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Localization;
using VALLALIN.Core.Timer;
using VALLALIN.Core.UI;
using VALLALIN.Core.Widgets;

namespace VALLALIN.GameScreens
{
    /// <summary>
    /// Shown first, while the manager loads everything else: the title picture and, until the
    /// loading is complete, the "loading" text. Its content is loaded at once into its own
    /// "StartScreen" content manager and unloaded when it leaves. It may close once it has been
    /// up for a moment and is not fading.
    /// </summary>
    internal class StartScreen : Widget
    {
        private static readonly TimeSpan minimumTime = TimeSpan.FromSeconds(1);

        private Texture2D background;
        private SpriteFont font;
        private SimpleTimer shown = new SimpleTimer();
        private bool loading = true;

        public StartScreen(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            ContentName = "StartScreen";
            ThreadedLoading = false;
            manager.OnLoadingComplete += (sender, e) => loading = false;
            shown.Start(minimumTime);
        }

        public bool CanClose
        {
            get { return !shown.Enabled && !InTransition; }
        }

        public override void LoadContent(ContentManager content)
        {
            background = content.Load<Texture2D>("Backgrounds/TitelScreen");
            font = content.Load<SpriteFont>("Fonts/fontPtInfo");
        }

        public override void UnLoadContent()
        {
            background = null;
            font = null;
            manager.ContentByName("StartScreen").Unload();
        }

        public override void Update(GameTime gameTime)
        {
            shown.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            try
            {
                spriteBatch.Draw(background, manager.ScreenRect, FadeColor);
                if (loading)
                {
                    TextHelper.DrawText(spriteBatch, font, MultiLanguageSupport.GetLocalizedString("loading"),
                        new Vector2(manager.ScreenRect.Center.X, manager.ScreenRect.Bottom - 60), TextAlignment.taCenter, 1, FadeColor);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
