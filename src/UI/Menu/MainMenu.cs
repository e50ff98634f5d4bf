/*
 * Hosts the paged main menu as a full-screen widget: it draws a background and the player number,
 * owns a navigator holding three menu pages, and owns two arrow buttons plus btnFacebook, which
 * opens a web page in a browser. The constructor builds the children and pages, but they take
 * input and draw only after AddedToManager registers them with the manager, and RemovedFromManager
 * takes them out again. ShowMenu is the entry point: showing saves the focused widget, resets to
 * the first page and fades in; hiding fades out, restores the saved focus and raises OnClose.
 * Navigator events fade the arrows out before a page change and back in after it when the new page
 * allows navigation.
 */
using System;
using System.Collections.Generic;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Logic;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.UI;
using VALLALIN.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Android.Content;
using Android.Net;
using VALLALIN.Objects;

namespace VALLALIN.UI.Menu
{
    class MainMenu : Widget
    {
        /// <summary>
        /// Full-screen background drawn in Draw; it is set in LoadContent and cleared in
        /// UnLoadContent, so Draw needs content loaded first.
        /// </summary>
        private Texture2D textureLight = null;

        private Widget2PageNavigator navigator;

        /// <summary>
        /// Widget that had focus when the menu was shown; ShowMenu(false) hands focus back to it
        /// and then clears it, so a second hide leaves focus alone.
        /// </summary>
        private IWidget savedFocus;

        private ArrowButton btnArrowLeft; 
        private ArrowButton btnArrowRight;

        private MenuButton btnFacebook;

        /// <summary>
        /// Animates btnFacebook; DoAfterInTransition starts it with direction 1 and
        /// FadeOutTransition with direction -1, both over 200 ms.
        /// </summary>
        private FacebookAnimation facebookAnimation;

        private SpriteFont font;

        internal Widget2PageNavigator Navigator
        {
            get { return navigator; }
        }

        public event EventHandler OnClose;

        public MainMenu(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            navigator = new Widget2PageNavigator();
            // The before and after hooks keep arrow visibility in step with every page change the
            // navigator makes.
            navigator.BeforeNavigation += new EventHandler(navigator_BeforeNavigation);
            navigator.AfterNavigation += new EventHandler(navigator_AfterNavigation);

            btnArrowLeft = new ArrowButton(manager, this);
            btnArrowLeft.RightHanded = false;
            // Both arrows start hidden and appear only through FadeInTransition, once the menu has
            // faded in on a page whose CanNavigate is true.
            btnArrowLeft.Visible = false;
            btnArrowLeft.X = 36;
            btnArrowLeft.Y = 195;
            btnArrowLeft.OnClick += new EventHandler(ArrowButtonClick);

            btnArrowRight = new ArrowButton(manager, this);
            btnArrowRight.Visible = false;
            btnArrowRight.X = 741;
            btnArrowRight.Y = 195;
            btnArrowRight.OnClick += new EventHandler(ArrowButtonClick);

            btnFacebook = new MenuButton(manager, this);
            btnFacebook.TextureName = "Textures/Menu/btnFacebook";
            // X = -134 puts the button's top-left corner left of the screen's left edge.
            btnFacebook.TopLeft = new Vector2(-134, 435);
            btnFacebook.OnClick+=new EventHandler(btnFacebook_OnClick);


            facebookAnimation = new FacebookAnimation(btnFacebook);

            InitPages();
        }

        private void btnFacebook_OnClick(object sender, EventArgs e)
        {
            // Hands the URI to whichever app handles a VIEW intent, started through the game's
            // Android activity.
            Android.Net.Uri uriUrl = Android.Net.Uri.Parse("http://www.facebook.com/ExampleGamePage");
            Intent launchBrowser = new Intent(Intent.ActionView, uriUrl);
            Game.Activity.StartActivity(launchBrowser);
        }

        public override void LoadContent(ContentManager content)
        {
            textureLight = content.Load<Texture2D>("Backgrounds/TitelScreen");

            font = content.Load<SpriteFont>("Fonts/fontPtInfo");
        }

        public override void UnLoadContent()
        {
            textureLight = null;
            font = null;
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Background stretched over manager.ScreenRect, then PlayerNo at (10, 10) at 0.8
            // scale, both tinted by FadeColor so they fade with the menu; End sits in finally so a
            // throwing draw still closes the batch.
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(textureLight, manager.ScreenRect, FadeColor);
                TextHelper.DrawText(spriteBatch, font, PlayerAccount.Instance.PlayerNo.ToString(),new Vector2(10, 10), TextAlignment.taLeft, 0.8f, FadeColor);
            }
            finally { spriteBatch.End(); }
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // While a page change is running, all input is ignored, including Back.
            if (navigator.IsNavigating) { return; }

            // Back first asks the navigator to step back; the game exits only when NavigateBack
            // returns false.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                if (!navigator.NavigateBack(true))
                {
                    manager.Game.Exit();
                }
                return;
            }

            if (navigator.IsNavigating) { return; }
            // Only the first flick is acted on, and it consumes the frame's input: a mostly
            // horizontal flick with Delta.X < 0 moves right, e.g. Delta (-300, 40) gives
            // NavigateRight; a mostly vertical flick, or one on a page that cannot navigate, is
            // dropped without reaching base.HandleInput.
            foreach (var gesture in gestures)
            {
                if (gesture.GestureType == GestureType.Flick)
                {
                    MenuPage page = navigator.ActivePage as MenuPage;

                    if (page.CanNavigate && Math.Abs(gesture.Delta.X) > Math.Abs(gesture.Delta.Y))
                    {
                        if (gesture.Delta.X < 0)
                        {
                            page.NavigateRight();
                        }
                        else
                        {
                            page.NavigateLeft();
                        }
                    }
                    return;
                }
            }

            // No flick this frame, so the base widget gets the input.
            base.HandleInput(touchState, gestures);
        }

        public override void Update(GameTime gameTime)
        {
            // Advances the navigator and the btnFacebook animation every frame; nothing else in
            // this class drives them.
            navigator.Update();

            facebookAnimation.Update(gameTime);

            base.Update(gameTime);
        }

        protected override void DoAfterOutTransition()
        {
            base.DoAfterOutTransition();
        }

        public override void AddedToManager()
        {
            // Pages and buttons are registered with the manager as separate widgets, so the
            // manager draws and updates them, not this class.
            for (int i = 0; i < navigator.PageCount; i++)
            {
                manager.AddWidget(navigator.Page(i));
            }
            manager.AddWidget(btnArrowLeft);
            manager.AddWidget(btnArrowRight);
            manager.AddWidget(btnFacebook);
        }

        public override void RemovedFromManager()
        {
            // Removes every widget that AddedToManager added, so the two methods must stay in step
            // when a child is added.
            manager.RemoveWidget(btnArrowRight);
            manager.RemoveWidget(btnArrowLeft);

            manager.RemoveWidget(btnFacebook);
            for (int i = 0; i < navigator.PageCount; i++)
            {
                manager.RemoveWidget(navigator.Page(i));
            }
        }

        protected override void DoAfterInTransition()
        {
            // The arrows appear only after the fade-in ends, and only if the active page allows
            // navigation.
            if ((navigator.ActivePage as MenuPage).CanNavigate)
            {
                btnArrowLeft.FadeInTransition(TimeSpan.FromMilliseconds(200));
                btnArrowRight.FadeInTransition(TimeSpan.FromMilliseconds(200));
            }
            facebookAnimation.Start(TimeSpan.FromMilliseconds(200), 1); 
            base.DoAfterInTransition();
        }

        public override void FadeInTransition(TimeSpan time)
        {
            btnFacebook.FadeInTransition(time);
            base.FadeInTransition(time);
        }

        public override void FadeOutTransition(TimeSpan time)
        {
            // On fade-out the arrows hide in 100 ms whatever the page, and the btnFacebook
            // animation runs backwards.
            facebookAnimation.Start(TimeSpan.FromMilliseconds(200), -1); 
            ShowArrows(false);
            base.FadeOutTransition(time);
        }

        public void ShowMenu(bool value)
        {
            // A call during a running transition is ignored entirely, including the OnClose raise.
            if (InTransition) { return; }
            if (value)
            {
                savedFocus = manager.FocusedWidget;
                manager.FocusWidget(this);

                // Showing always starts on page 0, the MainMenuPage added first in InitPages.
                this.navigator.ActivePageIndex = 0;
                (this.navigator.ActivePage as MenuPage).Show();

                FadeInTransition(TimeSpan.FromMilliseconds(400));
            }
            else
            {
                (navigator.ActivePage as MenuPage).Hide();
                FadeOutTransition(TimeSpan.FromMilliseconds(400));

                // Focus returns straight away, while the fade-out is still running.
                if (savedFocus != null)
                {
                    manager.FocusWidget(savedFocus);
                    savedFocus = null;
                }
            }

            // OnClose fires on every hide that gets past the transition check, so MenuExitEvent
            // raises it too.
            if(!value)
            {
                MenuCloseEvent();
            }
        }

        protected void InitPages()
        {
            MenuPage page;

            // The order of adding sets the navigator indexes: 0 main, 1 high score, 2 settings.
            // Every page starts invisible, and ShowMenu shows the active one.
            page = new Pages.MainMenuPage(manager, this, this);
            page.Visible = false;
            navigator.AddPage(page);

            page = new Pages.HighScorePage(manager, this, this);
            page.Visible = false;
            navigator.AddPage(page);

            page = new Pages.SettingsPage(manager, this, this);
            page.Visible = false;
            navigator.AddPage(page);
        }

        protected void ArrowButtonClick(object sender, EventArgs args)
        {
            // Each arrow acts only while the active page allows navigation; the page decides where
            // left and right lead.
            if (sender == btnArrowLeft && (navigator.ActivePage as MenuPage).CanNavigate)
            {
                (navigator.ActivePage as MenuPage).NavigateLeft();
            }
            if (sender == btnArrowRight && (navigator.ActivePage as MenuPage).CanNavigate)
            {
                (navigator.ActivePage as MenuPage).NavigateRight();
            }
        }

        internal void MenuExitEvent()
        {
            ShowMenu(false);
        }

        internal void MenuCloseEvent()
        {
            // With no subscribers, nothing happens.
            if (OnClose != null)
            {
                OnClose(this, EventArgs.Empty);
            }
        }

        private void navigator_AfterNavigation(object sender, EventArgs e)
        {
            if((navigator.ActivePage as MenuPage).CanNavigate)
            {
                ShowArrows(true);
            }
        }

        private void navigator_BeforeNavigation(object sender, EventArgs e)
        {
            ShowArrows(false);
        }

        private void ShowArrows(bool value)
        {
            // Fade-in takes 200 ms and fade-out 100 ms, so the arrows leave faster than they
            // appear.
            if (value)
            {
                btnArrowLeft.FadeInTransition(TimeSpan.FromMilliseconds(200));
                btnArrowRight.FadeInTransition(TimeSpan.FromMilliseconds(200));
            }
            else
            {
                btnArrowLeft.FadeOutTransition(TimeSpan.FromMilliseconds(100));
                btnArrowRight.FadeOutTransition(TimeSpan.FromMilliseconds(100));
            }
        }
    }
}
