using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.GameObjects;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Localization;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Widgets;
using VALLALIN.Objects;
using VALLALIN.Reels;
using VALLALIN.UI;
using VALLALIN.UI.Menu;

namespace VALLALIN.GameScreens
{
    /// <summary>
    /// The game: the reels, the game bar and the player, joined, and the round played through
    /// the states of GameState. It holds the input focus under the menu; Back opens the menu, and
    /// closing the menu returns here.
    /// </summary>
    internal class GameScreen : Widget
    {
        private MainMenu menu;

        private Slotmachine slotmachine;
        private SlotGameBar gameBar;
        private Player player;
        private Spotlights spotlights;
        private WinAlertAnimation winAlert;
        private Notifier notifier;
        private CardGame cardGame;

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

            winAlert = new WinAlertAnimation(manager, this);
            winAlert.Visible = false;

            notifier = new Notifier(manager, this);
            notifier.Visible = false;

            cardGame = new CardGame(manager, this);
            cardGame.Visible = false;
            cardGame.OnWinRound += cardGame_OnPunkte;
            cardGame.OnLoose += cardGame_OnPunkte;
            cardGame.OnWonGame += cardGame_OnPunkte;
            cardGame.OnCollectHalf += cardGame_OnCollectHalf;
            cardGame.AfterLoose += cardGame_AfterGame;
            cardGame.AfterWonGame += cardGame_AfterGame;
            cardGame.OnExitGame += cardGame_OnExitGame;

            player = new Player(manager, this);
            player.PlayerUI = gameBar;

            slotmachine.Player = player;
            slotmachine.Spotlights = spotlights;

            gameBar.OnButtonClick += gameBar_OnButtonClick;
            slotmachine.OnWinAlert += slotmachine_OnWinAlert;
            slotmachine.OnStartWinning += slotmachine_OnStartWinning;
            slotmachine.OnLineWin += slotmachine_OnLineWin;
            slotmachine.AfterWin += slotmachine_AfterWin;
            slotmachine.OnFinished += slotmachine_OnFinished;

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
            e.SoundManager.LoadSound(content, "CardGame/CardCollectHalf");
        }

        /// <summary>
        /// The glow of a win alert loads with the game (this runs on the loading thread).
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            winAlert.ThreadLoadingContent();
        }

        public override void AddedToManager()
        {
            manager.AddWidget(slotmachine);
            manager.AddWidget(spotlights);
            manager.AddWidget(winAlert);
            manager.AddWidget(gameBar);
            manager.AddWidget(cardGame);
            manager.AddWidget(notifier);
        }

        public override void RemovedFromManager()
        {
            manager.RemoveWidget(notifier);
            manager.RemoveWidget(cardGame);
            manager.RemoveWidget(gameBar);
            manager.RemoveWidget(winAlert);
            manager.RemoveWidget(spotlights);
            manager.RemoveWidget(slotmachine);
        }

        /// <summary>
        /// Runs after the account has been loaded.
        /// </summary>
        public override void Initialize()
        {
            player.SyncWithAccount();
            EnterNormal();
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

            switch (state)
            {
                case GameState.Normal:
                    if (slotmachine.AutoStart && CanStart)
                        StartGame();
                    break;
                case GameState.Collect:
                    if (player.CollectingDone)
                        EndRound();
                    break;
                case GameState.GambleCardsLoading:
                    if (!CardGame.IsLoading)
                    {
                        state = GameState.GambleCards;
                        cardGame.StartGame(player.Logic.PunkteGewinn);
                        manager.FocusWidget(cardGame);
                    }
                    break;
                case GameState.GambleCards:
                    // Collect on the card game's buttons ends it with the stake kept.
                    if (cardGame.GameOver && !cardGame.GameWon && cardGame.Punkte > 0)
                        EndGamble();
                    break;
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
            if (state == GameState.InsufficientFunds)
                EnterNormal();
            else
                menu.ShowMenu(true);
        }

        /// <summary>
        /// The app goes to the background: autoplay stops, a win on the meter is booked, the
        /// account is saved and the music pauses.
        /// </summary>
        public void DoDeactivated()
        {
            SetAutoStart(false);
            if (state == GameState.Choose)
                Collect();
            PlayerAccount.Instance.SaveToIsolatedStorage();
            manager.SoundManager.PauseMusicLoop();
        }

        #region Round
        /// <summary>
        /// A spin may start once the reels are ready and a big win's reel transform is undone.
        /// </summary>
        private bool CanStart
        {
            get { return slotmachine.SlotState == SlotMachineState.Ready && !slotmachine.PostRenderOnly; }
        }

        private void EnterNormal()
        {
            state = GameState.Normal;
            ShowButtons(SlotGameBarButton.Start, SlotGameBarButton.Paytable, SlotGameBarButton.BetInc, SlotGameBarButton.BetDec, SlotGameBarButton.Autostart, SlotGameBarButton.Gamble);
            gameBar.EnableButton(SlotGameBarButton.Gamble, false);
            slotmachine.UpdateStatus_GameOver();
        }

        /// <summary>
        /// Takes the stake and spins; without the credits for the bet the game goes to
        /// InsufficientFunds instead.
        /// </summary>
        private void StartGame()
        {
            if (!CanStart)
                return;

            if (!player.CanPlay)
            {
                SetAutoStart(false);
                state = GameState.InsufficientFunds;
                return;
            }

            winAlert.Stop();
            player.ActionStartGame(slotmachine.Feature);
            slotmachine.Start();
            slotmachine.UpdateStatus_GoodLuck();

            state = GameState.GameStarted;
            ShowButtons(SlotGameBarButton.Stop, SlotGameBarButton.Paytable, SlotGameBarButton.BetInc, SlotGameBarButton.BetDec, SlotGameBarButton.Gamble);
            gameBar.EnableButton(SlotGameBarButton.Paytable, false);
            gameBar.EnableButton(SlotGameBarButton.BetInc, false);
            gameBar.EnableButton(SlotGameBarButton.BetDec, false);
            gameBar.EnableButton(SlotGameBarButton.Gamble, false);
            gameBar.DownButton(SlotGameBarButton.Stop, false);
        }

        /// <summary>
        /// After the first showing of the wins: in autoplay they are collected at once, otherwise
        /// the player may gamble a win below the gamble limit, or collect it.
        /// </summary>
        private void EnterChoose()
        {
            if (slotmachine.AutoStart)
            {
                Collect();
                return;
            }

            state = GameState.Choose;
            ShowButtons(SlotGameBarButton.Collect, SlotGameBarButton.Gamble, SlotGameBarButton.Autostart);
            gameBar.EnableButton(SlotGameBarButton.Gamble, player.CanGamble);
            gameBar.BlinkButton(SlotGameBarButton.Gamble, player.CanGamble);
            slotmachine.UpdateStatus_Gamble();
        }

        /// <summary>
        /// Books the win meter into the credits; the bar counts it over.
        /// </summary>
        private void Collect()
        {
            manager.SoundManager.PlaySound("collect2", false);
            player.ActionUpdatePunkteKonto(true);

            state = GameState.Collect;
            ShowButtons(SlotGameBarButton.Start, SlotGameBarButton.Paytable, SlotGameBarButton.BetInc, SlotGameBarButton.BetDec, SlotGameBarButton.Autostart);
            gameBar.EnableButton(SlotGameBarButton.Paytable, false);
            gameBar.EnableButton(SlotGameBarButton.BetInc, false);
            gameBar.EnableButton(SlotGameBarButton.BetDec, false);
        }

        /// <summary>
        /// The round is over: the credits go to the server and into the daily highscore, and the
        /// offline highscore list is saved.
        /// </summary>
        private void EndRound()
        {
            if (state == GameState.Collect)
            {
                manager.SoundManager.PlaySound("cash", false);
                PlayerAccount.Instance.Net_UpdateCredits();
            }

            PlayerAccount.Instance.UpdateHighscore(player.Logic.PunkteKonto);
            PlayerAccount.Instance.Net_UpdateHighscore();
            PlayerAccount.Instance.HighscoreOffline.SaveToIsolatedStorage("zennefen_vallalin_highscore");

            EnterNormal();
        }

        /// <summary>
        /// The card game loads on a thread; Update starts it with the win once it is loaded.
        /// </summary>
        private void StartGamble()
        {
            state = GameState.GambleCardsLoading;
            gameBar.BlinkButton(SlotGameBarButton.Gamble, false);
            slotmachine.StopWinAnimation();
            cardGame.StartLoading();
        }

        /// <summary>
        /// Leaves the card game with what it holds: a lost gamble ends the round, anything else
        /// is booked.
        /// </summary>
        private void EndGamble()
        {
            cardGame.StopGame();
            player.ActionPunkteGewinn(cardGame.Punkte);
            if (cardGame.Punkte > 0)
                Collect();
            else
                EndRound();
        }

        private void SetAutoStart(bool value)
        {
            if (slotmachine.AutoStart == value)
                return;

            slotmachine.AutoStart = value;
            gameBar.DownButton(SlotGameBarButton.Autostart, value);
            notifier.Show(MultiLanguageSupport.GetLocalizedString(value ? "autostart_on" : "autostart_off"), TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Shows exactly the given buttons, enabled.
        /// </summary>
        private void ShowButtons(params SlotGameBarButton[] buttons)
        {
            gameBar.SwitchButton(buttons);
            foreach (SlotGameBarButton button in buttons)
                gameBar.EnableButton(button, true);
        }

        private void gameBar_OnButtonClick(object sender, SlotGameBarEventArgs e)
        {
            switch (e.Button)
            {
                case SlotGameBarButton.Start:
                    if (state == GameState.Collect)
                    {
                        player.ActionAbortUpdatePunkteKonto();
                        EndRound();
                    }
                    if (state == GameState.Normal)
                        StartGame();
                    break;

                case SlotGameBarButton.Stop:
                    SetAutoStart(false);
                    slotmachine.Stop();
                    break;

                case SlotGameBarButton.Collect:
                    if (state == GameState.Choose)
                        Collect();
                    break;

                case SlotGameBarButton.Gamble:
                    if (state == GameState.Choose && player.CanGamble)
                        StartGamble();
                    break;

                case SlotGameBarButton.BetInc:
                case SlotGameBarButton.BetDec:
                    if (state == GameState.Normal)
                    {
                        player.ActionBetUpdate(e.Button == SlotGameBarButton.BetInc);
                        manager.SoundManager.PlaySound("changebet", false);
                    }
                    break;

                case SlotGameBarButton.Autostart:
                    SetAutoStart(!slotmachine.AutoStart);
                    if (slotmachine.AutoStart && state == GameState.Choose)
                        Collect();
                    break;
            }
        }
        #endregion

        #region Card game events
        private void cardGame_OnPunkte(object sender, EventArgs e)
        {
            player.ActionPunkteGewinn(cardGame.Punkte);
        }

        private void cardGame_OnCollectHalf(object sender, EventArgs e)
        {
            int collect = 0;
            cardGame.CollectHalf(ref collect);
            if (collect > 0)
                player.ActionCollectHalf(cardGame.Punkte, collect);
        }

        /// <summary>
        /// Raised every frame once the game is over and its wait has run out; it ends once.
        /// </summary>
        private void cardGame_AfterGame(object sender, EventArgs e)
        {
            if (state == GameState.GambleCards)
                EndGamble();
        }

        /// <summary>
        /// Back in the card game collects, or ends a game that is over at once.
        /// </summary>
        private void cardGame_OnExitGame(object sender, EventArgs e)
        {
            if (state != GameState.GambleCards)
                return;

            if (!cardGame.GameOver)
                cardGame.Collect();
            else
                EndGamble();
        }
        #endregion

        #region Reel events
        private void slotmachine_OnWinAlert(object sender, EventArgs e)
        {
            winAlert.Start(true);
        }

        private void slotmachine_OnStartWinning(object sender, EventArgs e)
        {
            slotmachine.UpdateStatus_WinTotal(slotmachine.PayLines.TotalWin);
        }

        /// <summary>
        /// Each won line goes onto the win meter the first time it is shown.
        /// </summary>
        private void slotmachine_OnLineWin(object sender, WinLineEventArgs e)
        {
            if (!e.Loop)
                player.ActionPunkteGewinn(e.Line);
            slotmachine.UpdateStatus_Win(e.Line.Line, e.Line.Win);
        }

        private void slotmachine_AfterWin(object sender, EventArgs e)
        {
            if (state == GameState.GameStarted)
                EnterChoose();
        }

        /// <summary>
        /// The spin and the showing of its wins are over. The win lines stop here: they would
        /// report the end again every frame.
        /// </summary>
        private void slotmachine_OnFinished(object sender, EventArgs e)
        {
            slotmachine.StopWinLineAnimation();
            winAlert.Stop();

            if (state == GameState.GameStarted)
                EndRound();
        }
        #endregion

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
