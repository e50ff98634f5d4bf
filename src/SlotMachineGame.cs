/*
 * Hosts the game: sets up a full-screen 800x480 device at about 30 frames a second, registers the
 * widget manager as a component and builds the start screen, main menu and game screen. Startup
 * runs on events: when the manager reports loading complete the start screen exits, or waits,
 * polled in Update, while the sound manager's UserRequest is true or the screen cannot close; its
 * out-transition shows the menu, and the menu's first in-transition removes the start screen and
 * fades in the game screen. Each frame is drawn into a render target and then copied to the back
 * buffer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.GameScreens;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Interfaces;
using VALLALIN.UI.Menu;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Localization;

namespace VALLALIN
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class SlotMachineGame : Microsoft.Xna.Framework.Game
    {
        private GraphicsDeviceManager graphics;
        /// <summary>
        /// Created in the constructor so its handlers are attached at once, but added to Components
        /// only in Initialize.
        /// </summary>
        private IWidgetManager widgetManager;

        /// <summary>
        /// Each frame the scene is drawn into this target at the virtual resolution and then copied
        /// to the back buffer; created in LoadContent, disposed and set to null in UnloadContent,
        /// and Draw checks it for null.
        /// </summary>
        internal RenderTarget2D _renderTarget;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Set to null once the menu first finishes fading in, which also keeps
        /// menuScreen_AfterInTransition from acting again.
        /// </summary>
        private StartScreen startScreen;
        /// <summary>
        /// Unset until Initialize runs, which is why OnDeactivated checks it for null.
        /// </summary>
        private GameScreen gameScreen;
        private MainMenu menuScreen;

        /// <summary>
        /// True while the start screen must stay open: set when loading completes with UserRequest
        /// true, or when ExitStartScreen finds the screen cannot close yet; Update then re-checks
        /// it every frame.
        /// </summary>
        private bool waitForUser = false;

        public SlotMachineGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.IsFullScreen = true;

            // The back buffer matches the 800x480 virtual size passed to SpriteBatchExtension.Init
            // in Initialize.
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 480;
            // Same depth-stencil format as the render target created in LoadContent.
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

            Content.RootDirectory = "Content";
            // While the game is inactive it sleeps a full second between ticks.
            InactiveSleepTime = TimeSpan.FromSeconds(1f);
            // 333333 ticks of 100 ns is 33.3333 ms, a fixed step of about 30 updates a second (1 /
            // 0.0333333 ≈ 30).
            TargetElapsedTime = TimeSpan.FromTicks(333333);

            // Created here so the three handlers below are attached before Initialize adds it to
            // Components.
            widgetManager = WidgetManager.CreateInstance(this, "Content");
            widgetManager.OnLoadingComplete += new EventHandler(OnLoadingComplete);
            widgetManager.OnLoadingThread += new EventHandler(OnLoadingThread);
            widgetManager.SoundManager.OnLoading += new EventHandler<SoundManagerLoadingArgs>(SoundManager_OnLoading);                      
        }

        /// <summary>
        /// Loads the game's reel, teaser, win, menu and cash assets into the "default" content
        /// manager when LoadDirect is false; when LoadDirect is true it loads nothing.
        /// </summary>
        void SoundManager_OnLoading(object sender, SoundManagerLoadingArgs e)
        {
            if (e.LoadDirect == false)
            {
                ContentManager content = widgetManager.ContentByName("default");

                e.SoundManager.LoadMusic(content, "reelrun");
                e.SoundManager.LoadSound(content, "reelstop");
                e.SoundManager.LoadSound(content, "changebet");

                e.SoundManager.LoadMusic(content, "winsounds/Teaser");
                e.SoundManager.LoadMusic(content, "winsounds/Teaser1");
                e.SoundManager.LoadMusic(content, "winsounds/Teaser2");

                e.SoundManager.LoadMusic(content, "winsounds/scatterwin");
                e.SoundManager.LoadMusic(content, "winsounds/towerfeature");

                e.SoundManager.LoadMusic(content, "menu_forward");
                e.SoundManager.LoadMusic(content, "menu_backward");

                e.SoundManager.LoadSound(content, "barrel");
                e.SoundManager.LoadSound(content, "collect2");
                e.SoundManager.LoadSound(content, "cash");
                e.SoundManager.LoadSound(content, "winalert");
            }
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Fixes the virtual screen at 800x480; LoadContent later sizes the render target from
            // SpriteBatchExtension.VirtualWidth and VirtualHeight.
            SpriteBatchExtension.Init(GraphicsDevice, 800, 480);
            // Only these five gesture types are enabled on the touch panel, so no other gestures
            // are reported.
            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.Hold | GestureType.PinchComplete | GestureType.Flick | GestureType.VerticalDrag;
            // Strings are registered before any screen below is constructed.
            InitMultiLanguageSupport();

            // Adding the manager here lets base.Initialize at the end of this method initialize it
            // along with any other components.
            this.Components.Add(widgetManager);

            // Two more named content managers, both rooted at "Content", which ContentByName can
            // then return by these names.
            widgetManager.CreateContent("StartScreen", "Content");
            widgetManager.CreateContent("feature", "Content");

            // The start screen appears at once with a zero-length fade; when its out-transition
            // ends, startScreen_AfterOutTransition shows the menu.
            startScreen = new StartScreen(widgetManager, null);
            startScreen.FadeInTransition(TimeSpan.Zero);
            startScreen.AfterOutTransition += new EventHandler(startScreen_AfterOutTransition);
            widgetManager.AddWidget(startScreen);

            // The menu starts hidden; it is first shown by startScreen_AfterOutTransition.
            menuScreen = new MainMenu(widgetManager, null);
            menuScreen.Visible = false;
            menuScreen.AfterInTransition += new EventHandler(menuScreen_AfterInTransition);

            // The game screen is handed the menu, starts hidden and takes focus now; it fades in
            // once the menu has first appeared.
            gameScreen = new GameScreen(widgetManager, null, menuScreen);
            gameScreen.Visible = false;
            widgetManager.AddWidget(gameScreen);
            widgetManager.FocusWidget(gameScreen);

            // The manager receives the widgets in the order start screen, game screen, menu.
            widgetManager.AddWidget(menuScreen);

            // Saved account data is loaded before base.Initialize, so it is in place before the
            // first Update calls PlayerAccount.Instance.Update.
            PlayerAccount.Instance.LoadFromIsolatedStorage();
            
            base.Initialize();
         }

        /// <summary>
        /// Runs when the start screen's out-transition ends; shows the menu, whose finished
        /// in-transition then calls menuScreen_AfterInTransition.
        /// </summary>
        void startScreen_AfterOutTransition(object sender, EventArgs e)
        {
            menuScreen.ShowMenu(true);
        }

        void menuScreen_AfterInTransition(object sender, EventArgs e)
        {
            // Acts only the first time the menu finishes appearing: startScreen is set to null
            // here, so later showings of the menu skip this block.
            if (startScreen != null)
            {
                startScreen.ExitWidget(false, true, TimeSpan.Zero);
                startScreen = null;
                // With the start screen removed, the game screen fades in over 100 ms.
                gameScreen.FadeInTransition(TimeSpan.FromMilliseconds(100));
            }
        }


        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // The target takes the virtual size rather than the back buffer's, has no mipmaps,
            // uses the back buffer's colour format and the same depth-stencil format the device
            // was given.
            _renderTarget = new RenderTarget2D(
                GraphicsDevice,
                SpriteBatchExtension.VirtualWidth,
                SpriteBatchExtension.VirtualHeight,
                false,
                GraphicsDevice.PresentationParameters.BackBufferFormat,
                DepthFormat.Depth24Stencil8);
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Both are set to null after disposal; Draw tests _renderTarget for null before using
            // it as the target.
            _renderTarget.Dispose();
            _renderTarget = null;

            spriteBatch.Dispose();
            spriteBatch = null;
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>

        protected override void Update(GameTime gameTime)
        {
            
            // Polls UserRequest each frame while waiting; once it reads false, ExitStartScreen is
            // tried again, and that sets waitForUser back to true if the start screen still cannot
            // close. Example: UserRequest false but CanClose false keeps the polling going until
            // CanClose turns true.
            if (waitForUser == true)
            {
                waitForUser = widgetManager.SoundManager.UserRequest;

                if (waitForUser == false)
                    ExitStartScreen();
            }

            // The account is updated every frame, whether or not the start screen is still
            // waiting.
            PlayerAccount.Instance.Update(gameTime);

            // base.Update then updates the registered game components.
            base.Update(gameTime);
        }

        protected override void OnExiting(Object sender, ExitingEventArgs args)
        {
            // Android pauses the game before it ends; the desktop does not, so an active game is
            // deactivated once here and the account is saved.
            if (IsActive)
                OnDeactivated(sender, args);
            base.OnExiting(sender, args);            
        }

        protected override void OnActivated(Object sender, EventArgs args)
        {
            // The account is activated before the base class raises the Activated event.
            PlayerAccount.Instance.Activate();
            base.OnActivated(sender, args);
        }

        /// <summary>
        /// Called when the game loses focus and also from OnExiting; informs the game screen first,
        /// then the account, before the base class raises Deactivated.
        /// </summary>
        protected override void OnDeactivated(Object sender, EventArgs args)
        {
            // gameScreen is unset until Initialize has run, so a deactivation before then skips
            // it.
            if (gameScreen != null)
                gameScreen.DoDeactivated();

            PlayerAccount.Instance.Deactivate();
            base.OnDeactivated(sender, args);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Enabled stays false while the components draw and is true only around the final copy
            // of the render target.
            SpriteBatchExtension.Enabled = false;

            // With a render target the scene is drawn into it over a transparent clear; without
            // one the back buffer is cleared black and drawn into directly.
            if (_renderTarget != null)
            {
                GraphicsDevice.SetRenderTarget(_renderTarget);
                GraphicsDevice.Clear(Color.Transparent);
            }
            else
                GraphicsDevice.Clear(Color.Black);

            // base.Draw draws the registered components into whichever target is current.
            base.Draw(gameTime);

            // Switch back to the back buffer, reset the viewport through SpriteBatchExtension, and
            // clear it black before the copy.
            if (_renderTarget != null)
                GraphicsDevice.SetRenderTarget(null);
            SpriteBatchExtension.ResetViewPort();
            GraphicsDevice.Clear(Color.Black);

            SpriteBatchExtension.Enabled = true;
            // SpriteBatchExtension.Begin opens spriteBatch for the copy; the target is drawn at
            // the origin with a white tint, which leaves its colours unchanged.
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(_renderTarget, Microsoft.Xna.Framework.Vector2.Zero, Color.White);
            }
            finally
            {
                // End and the reset of Enabled sit in finally, so a failing Draw call still closes
                // the batch and leaves Enabled false for the next frame.
                spriteBatch.End();
                SpriteBatchExtension.Enabled = false;
            }
        }

        

        /// <summary>
        /// Runs when the manager reports loading complete: if UserRequest is true the exit waits
        /// and Update polls it; otherwise the start screen exits now.
        /// </summary>
        protected void OnLoadingComplete(object src, EventArgs e)
        {
            waitForUser = widgetManager.SoundManager.UserRequest;
            if (waitForUser == false)
                ExitStartScreen();
        }

        /// <summary>
        /// Handler for the manager's OnLoadingThread event; performs the account's network login at
        /// that point in loading.
        /// </summary>
        protected void OnLoadingThread(object sender, EventArgs e)
        {            
            PlayerAccount.Instance.Net_Login();
        }

        /// <summary>
        /// Fades the start screen out over 500 ms if it reports CanClose; otherwise sets
        /// waitForUser so Update retries on later frames.
        /// </summary>
        protected void ExitStartScreen()
        {
            if (startScreen.CanClose)
                startScreen.ExitWidget(true, true, TimeSpan.FromMilliseconds(500));
            else
                waitForUser = true;
        }

        protected void InitMultiLanguageSupport()
        {
            // MultiLanguageSupport.Initialize runs before any string is added; each key is then
            // registered once in German ("de") and once in English ("en").
            MultiLanguageSupport.Initialize();

            MultiLanguageSupport.AddLocalizedString("de", "menu_highscore", "Highscore");
            MultiLanguageSupport.AddLocalizedString("en", "menu_highscore", "highscore");

            MultiLanguageSupport.AddLocalizedString("de", "menu_settings", "Einstellungen");
            MultiLanguageSupport.AddLocalizedString("en", "menu_settings", "settings");

            MultiLanguageSupport.AddLocalizedString("de", "menu_settings_soundon", "SOUND AN");
            MultiLanguageSupport.AddLocalizedString("en", "menu_settings_soundon", "SOUND ON");

            MultiLanguageSupport.AddLocalizedString("de", "menu_settings_soundoff", "KEIN SOUND");
            MultiLanguageSupport.AddLocalizedString("en", "menu_settings_soundoff", "SOUND OFF");

            MultiLanguageSupport.AddLocalizedString("de", "menu_settings_musicon", "MUSIK AN");
            MultiLanguageSupport.AddLocalizedString("en", "menu_settings_musicon", "MUSIC ON");
            
            MultiLanguageSupport.AddLocalizedString("de", "menu_settings_musicoff", "KEINE MUSIK");
            MultiLanguageSupport.AddLocalizedString("en", "menu_settings_musicoff", "MUSIC OFF");

            MultiLanguageSupport.AddLocalizedString("de", "menu_settings_playername", "SPIELERNAME");
            MultiLanguageSupport.AddLocalizedString("en", "menu_settings_playername", "PLAYERNAME");

            MultiLanguageSupport.AddLocalizedString("de", "menu_settings_sending_on", "DATEN SENDEN UND EMPFANGEN");
            MultiLanguageSupport.AddLocalizedString("en", "menu_settings_sending_on", "ALLOW SENDING AND RECEIVING DATA");

            MultiLanguageSupport.AddLocalizedString("de", "menu_settings_sending_off", "OFFLINE MODUS");
            MultiLanguageSupport.AddLocalizedString("en", "menu_settings_sending_off", "OFFLINE MODE");

            MultiLanguageSupport.AddLocalizedString("de", "playername_query", "Bitte gib deinen Spielernamen ein:");
            MultiLanguageSupport.AddLocalizedString("en", "playername_query", "Please enter your playername:");

            MultiLanguageSupport.AddLocalizedString("de", "highscore_loading", "Wird geladen...\nBitte warten");
            MultiLanguageSupport.AddLocalizedString("en", "highscore_loading", "Loading...\nPlease wait");

            MultiLanguageSupport.AddLocalizedString("de", "highscore_error", "Zur Zeit nicht verfügbar.\nVersuch es später nochmal.");
            MultiLanguageSupport.AddLocalizedString("en", "highscore_error", "Service not available.\nTry again later.");

            MultiLanguageSupport.AddLocalizedString("de", "highscore_empty", "Keine Einträge vorhanden.");
            MultiLanguageSupport.AddLocalizedString("en", "highscore_empty", "No data available.");

            MultiLanguageSupport.AddLocalizedString("de", "query_button_ok", "Ok");
            MultiLanguageSupport.AddLocalizedString("en", "query_button_ok", "ok");

            MultiLanguageSupport.AddLocalizedString("de", "query_button_cancel", "Abbrechen");
            MultiLanguageSupport.AddLocalizedString("en", "query_button_cancel", "cancel");

            MultiLanguageSupport.AddLocalizedString("de", "autostart_on", "AUTOSTART AKTIVIERT");
            MultiLanguageSupport.AddLocalizedString("en", "autostart_on", "AUTOSPIN ACTIVATED");

            MultiLanguageSupport.AddLocalizedString("de", "autostart_off", "AUTOSTART DEAKTIVIERT");
            MultiLanguageSupport.AddLocalizedString("en", "autostart_off", "AUTOSPIN DEACTIVATED");

            MultiLanguageSupport.AddLocalizedString("de", "loading", "Wird geladen...");
            MultiLanguageSupport.AddLocalizedString("en", "loading", "Loading...");

            // {0} and {1} are filled in when the string is formatted; for example {0}=3 and {1}=10
            // give "3 of 10".
            MultiLanguageSupport.AddLocalizedString("de", "freegame", "{0} von {1}");
            MultiLanguageSupport.AddLocalizedString("en", "freegame", "{0} of {1}");

            MultiLanguageSupport.AddLocalizedString("de", "status_luck", "Viel Glück!");
            MultiLanguageSupport.AddLocalizedString("en", "status_luck", "Good Luck!");

            // status_win takes the line as {0} and its payout as {1}.
            MultiLanguageSupport.AddLocalizedString("de", "status_win", "Linie {0} zahlt = {1}");
            MultiLanguageSupport.AddLocalizedString("en", "status_win", "Line {0} pays = {1}");

            MultiLanguageSupport.AddLocalizedString("de", "status_gamble", "Gewinn nehmen oder riskieren");
            MultiLanguageSupport.AddLocalizedString("en", "status_gamble", "Gamble or take win");

            MultiLanguageSupport.AddLocalizedString("de", "status_bonus", "Bonus gewonnen!");
            MultiLanguageSupport.AddLocalizedString("en", "status_bonus", "Bonus won!");
            
            MultiLanguageSupport.AddLocalizedString("de", "status_gameover", "Game Over - Jetzt spielen");
            MultiLanguageSupport.AddLocalizedString("en", "status_gameover", "Game Over - Play Now");

            MultiLanguageSupport.AddLocalizedString("de", "status_wintotal", "Spiel zahlt = {0}");
            MultiLanguageSupport.AddLocalizedString("en", "status_wintotal", "Game pays = {0}");

            MultiLanguageSupport.AddLocalizedString("de", "shop_buy", "Kaufen");
            MultiLanguageSupport.AddLocalizedString("en", "shop_buy", "Buy");

            MultiLanguageSupport.AddLocalizedString("de", "shop_success", "Vielen Dank! Kauf erfolgreich abgeschlossen.");
            MultiLanguageSupport.AddLocalizedString("en", "shop_success", "Thank you! Purchase successfully completed.");            

            // {0} is the number of free credits.
            MultiLanguageSupport.AddLocalizedString("de", "free_credits", "Gratis-Credits erhalten: {0}");
            MultiLanguageSupport.AddLocalizedString("en", "free_credits", "Free credits received: {0}");

            // gamble_step takes the current chance as {0} and the total number of chances as {1}.
            MultiLanguageSupport.AddLocalizedString("de", "gamble_step", "RISIKO CHANCE {0} VON {1}");
            MultiLanguageSupport.AddLocalizedString("en", "gamble_step", "GAMBLE CHANCE {0} OF {1}");

            MultiLanguageSupport.AddLocalizedString("de", "gamble_lost", "KEIN GEWINN");
            MultiLanguageSupport.AddLocalizedString("en", "gamble_lost", "NO WIN");

            MultiLanguageSupport.AddLocalizedString("de", "gamble_win", "GLÜCKWUNSCH! DU HAST GEWONNEN!");
            MultiLanguageSupport.AddLocalizedString("en", "gamble_win", "CONGRATULATIONS! YOU REACHED THE TOP!");

            MultiLanguageSupport.AddLocalizedString("de", "paytable_rules_text", "Alle Preise sind für Kombinationen gleicher Art. Alle Preise\ngelten für Kombinationen von links nach rechts und\nrechts nach links, ausgenommen Scatter.\nScattersymbole zahlen an jeder Bildschirmposition.\nNur der höchste Gewinn pro Kombination auf\ndem Bildschirm zählt. Bei derzeitiger Einsatzhöhe\nkann beim Gambling maximal {0} eingesetzt werden.\nBei höheren Gewinnen ist ist Gambling nicht möglich.\nMinimaler Spieleinsatz: {01}.\n\nFehlfunktionen macht alle Spiele und Zahlungen ungültig.");
            // The rules text takes the largest win that can be gambled as {0} and the minimum bet
            // as {1}; its line breaks are embedded as \n.
            MultiLanguageSupport.AddLocalizedString("en", "paytable_rules_text", "All prizes are for combinations of a kind. All prizes are for\ncombinations left to right and right to left, except scatters.\nScatter symbols pay at any position on screen.\nOnly the highest win per combination on screen counts.\nWith current bet it is possible to gamble any win up to {0}.\nFor higher wins or during autoplay no gambling is possible.\nThe minimum possible bet is {1}.\n\nMalfunction voids all pays and plays.");

            MultiLanguageSupport.AddLocalizedString("de", "paytable_titel_rules", "REGELN");
            MultiLanguageSupport.AddLocalizedString("en", "paytable_titel_rules", "RULES");
        }
    }
}
