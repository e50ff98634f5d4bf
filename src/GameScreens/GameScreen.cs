using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Widgets;
using VALLALIN.Objects;
using VALLALIN.Reels;
using VALLALIN.UI;
using VALLALIN.UI.Menu;

namespace VALLALIN.GameScreens
{
    /// <summary>
    /// The game: the reels, the game bar and the player, joined. It holds the input focus under
    /// the menu; Back opens the menu, and closing the menu returns here.
    /// </summary>
    internal class GameScreen : Widget
    {
        private MainMenu menu;

        private Slotmachine slotmachine;
        private SlotGameBar gameBar;
        private Player player;
        private Spotlights spotlights;

        private GameState state = GameState.Normal;
        private bool backDown;
        private bool loginSynced;

        public GameScreen(IWidgetManager manager, IWidget parent, MainMenu menu)
            : base(manager, parent)
        {
            this.menu = menu;
            menu.OnClose += menu_OnClose;

            // The parts stay hidden until the game screen fades in behind the menu.
            slotmachine = new Slotmachine(manager, this);
            slotmachine.Visible = false;

            gameBar = new SlotGameBar(manager, this);
            gameBar.Visible = false;

            spotlights = new Spotlights(manager, this);

            player = new Player(manager, this);
            player.PlayerUI = gameBar;

            slotmachine.Player = player;
            slotmachine.Spotlights = spotlights;

            manager.SoundManager.OnLoading += SoundManager_OnLoading;
        }

        /// <summary>
        /// The sounds the menu and the game play that the game's own list does not load.
        /// </summary>
        private void SoundManager_OnLoading(object sender, SoundManagerLoadingArgs e)
        {
            if (e.LoadDirect)
                return;

            ContentManager content = manager.ContentByName("default");
            e.SoundManager.LoadSound(content, "click");
            e.SoundManager.LoadSound(content, "overlayopen");
            e.SoundManager.LoadSound(content, "overlayclose");
        }

        public override void AddedToManager()
        {
            manager.AddWidget(slotmachine);
            manager.AddWidget(spotlights);
            manager.AddWidget(gameBar);
        }

        public override void RemovedFromManager()
        {
            manager.RemoveWidget(gameBar);
            manager.RemoveWidget(spotlights);
            manager.RemoveWidget(slotmachine);
        }

        /// <summary>
        /// Runs after the account has been loaded.
        /// </summary>
        public override void Initialize()
        {
            player.SyncWithAccount();
        }

        public override void FadeInTransition(TimeSpan time)
        {
            slotmachine.FadeInTransition(time);
            gameBar.FadeInTransition(time);
            base.FadeInTransition(time);
        }

        public override void Update(GameTime gameTime)
        {
            // The login answers on another thread; its credits are taken once, while nothing is
            // being played.
            if (!loginSynced && PlayerAccount.Instance.LoggedIn && state == GameState.Normal)
            {
                loginSynced = true;
                player.SyncWithAccount();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Back acts once per press.
        /// </summary>
        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            bool back = GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed;
            if (back && !backDown)
                DoBack();
            backDown = back;
        }

        protected void DoBack()
        {
            menu.ShowMenu(true);
        }

        /// <summary>
        /// The app goes to the background: the account is saved and the music pauses.
        /// </summary>
        public void DoDeactivated()
        {
            PlayerAccount.Instance.SaveToIsolatedStorage();
            manager.SoundManager.PauseMusicLoop();
        }

        /// <summary>
        /// Shows on the bar how many of the free games have been played.
        /// </summary>
        public void UpdateFreeGamesText()
        {
            gameBar.UpdateFreeGames(player.Logic.FreispieleTotal - player.Logic.Freispiele, player.Logic.FreispieleTotal);
        }

        /// <summary>
        /// Back from the menu: what was changed there (settings, name) is saved.
        /// </summary>
        private void menu_OnClose(object sender, EventArgs e)
        {
            PlayerAccount.Instance.SaveToIsolatedStorage();
            manager.SoundManager.ResumeMusicLoop();
        }
    }
}
