using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.GameObjects;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Localization;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Particles;
using VALLALIN.Core.Store;
using VALLALIN.Core.Timer;
using VALLALIN.Core.UI;
using VALLALIN.Core.Widgets;
using VALLALIN.Logic;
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
        private StoreDialog storeDialog;
        private DialogBox dialogBox;
        private ParticleLayer particles;
        private SimpleTimer featureTimer = new SimpleTimer();
        private volatile bool contentLoading;
        private bool featureTotalShown;

        private TextureWidget paytablePage;
        private TextureWidget rulesPage;
        private MenuLabel rulesTitle;
        private MenuLabel rulesText;
        private Dictionary<SlotSymbol, ScoreText[]> pays = new Dictionary<SlotSymbol, ScoreText[]>();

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

            // The free games' start dialog loads before each feature and unloads after it.
            dialogBox = new DialogBox(manager, this, slotmachine);
            dialogBox.Visible = false;
            dialogBox.ManualLoading = true;

            particles = new ParticleLayer(manager, this);

            CreatePaytable();

            storeDialog = new StoreDialog(manager, this);
            storeDialog.Visible = false;
            PlayerAccount.Instance.OnFreeCreditsReceived += PlayerAccount_OnFreeCreditsReceived;
            StoreManager.OnCreditsPurchased += StoreManager_OnCreditsPurchased;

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
            slotmachine.AfterReelAnimationFeatureStart += slotmachine_AfterReelAnimationFeatureStart;
            slotmachine.OnReelAnimationFeatureEndRotateSwitch += slotmachine_OnReelAnimationFeatureEndRotateSwitch;
            slotmachine.AfterReelAnimationFeatureEnd += slotmachine_AfterReelAnimationFeatureEnd;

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
            e.SoundManager.LoadSound(content, "button");
            e.SoundManager.LoadSound(content, "morefreespins");
            e.SoundManager.LoadSound(content, "reelsrotate");
            e.SoundManager.LoadMusic(content, "feature_loop");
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
            manager.AddWidget(paytablePage);
            manager.AddWidget(rulesPage);
            manager.AddWidget(rulesTitle);
            manager.AddWidget(rulesText);
            foreach (ScoreText value in AllPays)
                manager.AddWidget(value);
            manager.AddWidget(gameBar);
            manager.AddWidget(dialogBox);
            manager.AddWidget(cardGame);
            manager.AddWidget(storeDialog);
            manager.AddWidget(notifier);
            manager.AddWidget(particles);
        }

        public override void RemovedFromManager()
        {
            manager.RemoveWidget(particles);
            manager.RemoveWidget(notifier);
            manager.RemoveWidget(storeDialog);
            manager.RemoveWidget(cardGame);
            manager.RemoveWidget(dialogBox);
            manager.RemoveWidget(gameBar);
            foreach (ScoreText value in AllPays)
                manager.RemoveWidget(value);
            manager.RemoveWidget(rulesText);
            manager.RemoveWidget(rulesTitle);
            manager.RemoveWidget(rulesPage);
            manager.RemoveWidget(paytablePage);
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
                    if ((slotmachine.AutoStart || slotmachine.Feature) && CanStart)
                        StartGame();
                    break;
                case GameState.Collect:
                    if (player.CollectingDone)
                        EndRound();
                    break;
                case GameState.PayTableLoading:
                    if (!contentLoading)
                        ShowPaytable();
                    break;
                case GameState.GambleCardsLoading:
                    if (!CardGame.IsLoading)
                    {
                        state = GameState.GambleCards;
                        cardGame.StartGame(player.Logic.PunkteGewinn);
                        manager.FocusWidget(cardGame);
                    }
                    break;
                case GameState.FeatureLoading:
                    if (!contentLoading)
                    {
                        state = GameState.FeatureStartAnimation;
                        slotmachine.StartReelFeatureStart(1);
                        featureTimer.Start(TimeSpan.FromMilliseconds(400));
                    }
                    break;
                case GameState.FeatureStartAnimation:
                    featureTimer.Update(gameTime);
                    if (!featureTimer.Enabled)
                    {
                        dialogBox.ShowMessageBox(DialogBoxType.FeatureStart);
                        state = GameState.FeatureStartWait;
                    }
                    break;
                case GameState.FeatureStartWait:
                    // The dialog closes once its start button has been pressed.
                    if (dialogBox.EndMessageBox(true))
                    {
                        state = GameState.GameStarted;
                        slotmachine.StartReelFeatureStart(-1);
                    }
                    break;
                case GameState.FeatureEnd:
                    // The total shows once a "more free spins" dialog of the last game is gone.
                    if (!featureTotalShown)
                    {
                        if (!slotmachine.DialogBox.Visible)
                        {
                            featureTotalShown = true;
                            slotmachine.DialogBox.PunkteGewinn = player.Logic.PunkteGewinn;
                            slotmachine.DialogBox.Show(FeatureDlgType.Win);
                            featureTimer.Start(TimeSpan.FromSeconds(2));
                        }
                    }
                    else
                    {
                        featureTimer.Update(gameTime);
                        if (!featureTimer.Enabled)
                        {
                            state = GameState.FeatureEndWait;
                            slotmachine.StartReelFeatureEnd();
                        }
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
                CloseStore();
            else if (state == GameState.PayTable)
                ClosePaytable();
            else
                menu.ShowMenu(true);
        }

        /// <summary>
        /// The app goes to the background: autoplay stops, a win on the meter or in the gamble is
        /// booked, the account is saved and the music pauses.
        /// </summary>
        public void DoDeactivated()
        {
            SetAutoStart(false);
            if (state == GameState.Choose)
                Collect();
            else if (state == GameState.GambleCards)
            {
                if (!cardGame.GameOver)
                    cardGame.Collect();
                EndGamble();
            }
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
            ShowButtons(new[] { SlotGameBarButton.Start, SlotGameBarButton.Paytable, SlotGameBarButton.BetInc, SlotGameBarButton.BetDec, SlotGameBarButton.Autostart },
                SlotGameBarButton.Gamble);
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
                EnterInsufficientFunds();
                return;
            }

            winAlert.Stop();
            player.ActionStartGame(slotmachine.Feature);
            slotmachine.Start();
            slotmachine.UpdateStatus_GoodLuck();
            if (slotmachine.Feature)
                UpdateFreeGamesText();

            state = GameState.GameStarted;
            ShowButtons(new[] { SlotGameBarButton.Stop },
                SlotGameBarButton.Paytable, SlotGameBarButton.BetInc, SlotGameBarButton.BetDec, SlotGameBarButton.Gamble);
            gameBar.DownButton(SlotGameBarButton.Stop, false);
        }

        /// <summary>
        /// Too few credits for the bet: the wait for free credits starts (unless it runs already)
        /// and the store dialog shows it, with the offer to buy credits.
        /// </summary>
        private void EnterInsufficientFunds()
        {
            SetAutoStart(false);
            state = GameState.InsufficientFunds;
            gameBar.Enabled = false;
            if (!PlayerAccount.Instance.NeedWait)
                PlayerAccount.Instance.Net_UpdateWait(1);
            storeDialog.BeginShow();
        }

        private void CloseStore()
        {
            storeDialog.Close();
            gameBar.Enabled = true;
            EnterNormal();
        }

        /// <summary>
        /// After the first showing of the wins: in autoplay they are collected at once, otherwise
        /// the player may gamble a win below the gamble limit, or collect it.
        /// </summary>
        private void EnterChoose()
        {
            // Two scatters: the win goes with the player into the free games.
            if (slotmachine.Feature || slotmachine.ScatterCount >= 2)
                return;

            if (slotmachine.AutoStart)
            {
                Collect();
                return;
            }

            state = GameState.Choose;
            ShowButtons(new[] { SlotGameBarButton.Collect, SlotGameBarButton.Gamble, SlotGameBarButton.Autostart });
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
            ShowButtons(new[] { SlotGameBarButton.Start, SlotGameBarButton.Autostart },
                SlotGameBarButton.Paytable, SlotGameBarButton.BetInc, SlotGameBarButton.BetDec);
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

            player.ActionUpdateEinsatz();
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

        /// <summary>
        /// Two scatters: the bonus content loads on a thread, then the reels recede and the start
        /// dialog waits for its button.
        /// </summary>
        private void StartFeature()
        {
            state = GameState.FeatureLoading;
            slotmachine.UpdateStatus_Bonus();
            gameBar.SwitchButton(new SlotGameBarButton[0]);

            LoadInBackground(() =>
            {
                slotmachine.LoadBonusContent(manager.ContentByName("feature"));
                dialogBox.ManualLoadContent(manager.ContentByName("dialogbox"));
            });
        }

        /// <summary>
        /// The last free game is over: the feature's total is shown, then the reels flip back.
        /// </summary>
        private void EndFeature()
        {
            state = GameState.FeatureEnd;
            featureTotalShown = false;
        }

        /// <summary>
        /// Loads content on a thread, as the game's other loaders do; Update waits for
        /// contentLoading to clear.
        /// </summary>
        private void LoadInBackground(Action load)
        {
            contentLoading = true;
            manager.InGameLoading = true;
            new Thread(() =>
            {
                load();
                manager.InGameLoading = false;
                contentLoading = false;
            }).Start();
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
        /// Shows exactly the given buttons: the first ones enabled, the others disabled.
        /// </summary>
        private void ShowButtons(SlotGameBarButton[] enabled, params SlotGameBarButton[] disabled)
        {
            gameBar.SwitchButton(enabled.Concat(disabled).ToArray());
            foreach (SlotGameBarButton button in enabled)
                gameBar.EnableButton(button, true);
            foreach (SlotGameBarButton button in disabled)
                gameBar.EnableButton(button, false);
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

                case SlotGameBarButton.Paytable:
                    if (state == GameState.Normal)
                        OpenPaytable();
                    else if (state == GameState.PayTable)
                        ClosePaytable();
                    break;

                case SlotGameBarButton.MoreInfo:
                    if (state == GameState.PayTable)
                        ShowRules(!rulesPage.Visible);
                    break;

                case SlotGameBarButton.Autostart:
                    SetAutoStart(!slotmachine.AutoStart);
                    if (slotmachine.AutoStart && state == GameState.Choose)
                        Collect();
                    break;
            }
        }
        #endregion

        #region Credits
        private void PlayerAccount_OnFreeCreditsReceived(object sender, EventArgs e)
        {
            player.ActionRefill();
            notifier.Show(string.Format(MultiLanguageSupport.GetLocalizedString("free_credits"), PlayerAccount.Instance.RefillValue), TimeSpan.FromSeconds(3));
            if (state == GameState.InsufficientFunds)
                CloseStore();
        }

        private void StoreManager_OnCreditsPurchased(object sender, EventArgs e)
        {
            player.ActionRefill();
            notifier.Show(MultiLanguageSupport.GetLocalizedString("shop_success"), TimeSpan.FromSeconds(3));
            if (state == GameState.InsufficientFunds)
                CloseStore();
        }
        #endregion

        #region Paytable
        /// <summary>
        /// Where each symbol's pays stand on the paytable page: the bottom-right corners of the
        /// values for 5, 4 and 3 of a kind (the scatter's for 2). The high symbols use the large
        /// numbers.
        /// </summary>
        private void CreatePaytable()
        {
            manager.CreateContent("paytable", "Content");

            paytablePage = new TextureWidget(manager, this);
            paytablePage.TextureName = "Textures/Paytable/paytable";
            rulesPage = new TextureWidget(manager, this);
            rulesPage.TextureName = "Textures/Paytable/rules";

            rulesTitle = new MenuLabel(manager, this);
            rulesTitle.TopLeft = new Vector2(400, 30);
            rulesText = new MenuLabel(manager, this);
            rulesText.TopLeft = new Vector2(400, 90);
            rulesText.LineSpacing = 28;

            SlotSymbol[] high = { SlotSymbol.Cap, SlotSymbol.Diamond, SlotSymbol.Crown, SlotSymbol.Shield };
            for (int i = 0; i < high.Length; i++)
                pays[high[i]] = PayValues(true, 180 + 200 * i, 95, 40);

            SlotSymbol[] low = { SlotSymbol.Ace, SlotSymbol.King, SlotSymbol.Queen, SlotSymbol.Jack, SlotSymbol.Ten, SlotSymbol.Nine };
            for (int i = 0; i < low.Length; i++)
                pays[low[i]] = PayValues(false, 200 + 220 * (i % 3), 250 + 90 * (i / 3), 28);

            pays[SlotSymbol.Bonus] = new ScoreText[] { PayValue(false, 780, 300) };

            foreach (Widget widget in new Widget[] { paytablePage, rulesPage })
            {
                widget.Visible = false;
                widget.ManualLoading = true;
            }
            rulesTitle.Visible = false;
            rulesText.Visible = false;
        }

        /// <summary>
        /// Every pay value on the paytable page.
        /// </summary>
        private IEnumerable<ScoreText> AllPays
        {
            get { return pays.Values.SelectMany(values => values); }
        }

        private ScoreText[] PayValues(bool large, int x, int y, int step)
        {
            return new ScoreText[] { PayValue(large, x, y), PayValue(large, x, y + step), PayValue(large, x, y + 2 * step) };
        }

        private ScoreText PayValue(bool large, int x, int y)
        {
            ScoreText value = large ? (ScoreText)new PayTableTextLarge(manager, this) : new PayTableTextSmall(manager, this);
            value.X = x;
            value.Y = y;
            value.Visible = false;
            return value;
        }

        /// <summary>
        /// The pages' backgrounds load on a thread into their own content.
        /// </summary>
        private void OpenPaytable()
        {
            state = GameState.PayTableLoading;
            ShowButtons(new[] { SlotGameBarButton.Paytable });
            gameBar.DownButton(SlotGameBarButton.Paytable, true);

            LoadInBackground(() =>
            {
                paytablePage.ManualLoadContent(manager.ContentByName("paytable"));
                rulesPage.ManualLoadContent(manager.ContentByName("paytable"));
            });
        }

        /// <summary>
        /// The pays for the current bet; those the last spin won are marked.
        /// </summary>
        private void ShowPaytable()
        {
            state = GameState.PayTable;
            ShowButtons(new[] { SlotGameBarButton.Paytable, SlotGameBarButton.MoreInfo });

            foreach (KeyValuePair<SlotSymbol, ScoreText[]> symbol in pays)
            {
                for (int i = 0; i < symbol.Value.Length; i++)
                {
                    int count = symbol.Key == SlotSymbol.Bonus ? 2 : 5 - i;
                    symbol.Value[i].Value = PARS.Pay(symbol.Key, count, player.Logic.Einsatz);
                    Highlight(symbol.Value[i], false);
                }
            }

            foreach (PayLine line in slotmachine.PayLines.GetWinLines())
            {
                int count = 0;
                SlotSymbol symbol = SlotSymbol.Bonus;
                for (int i = 0; i < line.CellCount; i++)
                {
                    if (!line.Won(i))
                        continue;
                    count++;
                    if (line.Symbol(i) < SlotSymbol.Tower1)
                        symbol = line.Symbol(i);
                }

                ScoreText[] values;
                if (pays.TryGetValue(symbol, out values))
                    Highlight(values[symbol == SlotSymbol.Bonus ? 0 : 5 - count], true);
            }

            rulesTitle.Text = MultiLanguageSupport.GetLocalizedString("paytable_titel_rules");
            rulesText.Text = string.Format(MultiLanguageSupport.GetLocalizedString("paytable_rules_text"), player.Logic.GambleLimit, player.Logic.MinEinsatz);

            ShowRules(false);
        }

        private static void Highlight(ScoreText value, bool highlighted)
        {
            if (value is PayTableTextLarge)
                ((PayTableTextLarge)value).Highlighted = highlighted;
            else
                ((PayTableTextSmall)value).Highlighted = highlighted;
        }

        /// <summary>
        /// Switches between the pays and the rules page.
        /// </summary>
        private void ShowRules(bool rules)
        {
            TimeSpan fade = TimeSpan.FromMilliseconds(200);
            Fade(paytablePage, !rules, fade);
            foreach (ScoreText value in AllPays)
                Fade(value, !rules, fade);
            Fade(rulesPage, rules, fade);
            if (rules)
            {
                rulesTitle.FadeInTransition(fade);
                rulesText.FadeInTransition(fade);
            }
            else
            {
                rulesTitle.Visible = false;
                rulesText.Visible = false;
            }
        }

        private static void Fade(Widget widget, bool visible, TimeSpan time)
        {
            if (visible)
                widget.FadeInTransition(time);
            else
                widget.Visible = false;
        }

        private void ClosePaytable()
        {
            paytablePage.Visible = false;
            rulesPage.Visible = false;
            rulesTitle.Visible = false;
            rulesText.Visible = false;
            foreach (ScoreText value in AllPays)
                value.Visible = false;
            paytablePage.UnLoadContent();
            rulesPage.UnLoadContent();
            manager.ContentByName("paytable").Unload();

            gameBar.DownButton(SlotGameBarButton.Paytable, false);
            EnterNormal();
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

            if (state != GameState.GameStarted)
                return;

            if (slotmachine.Feature)
            {
                if (slotmachine.FeatureCount > 0)
                    state = GameState.Normal;
                else
                    EndFeature();
            }
            else if (slotmachine.ScatterCount >= 2)
                StartFeature();
            else
                EndRound();
        }

        /// <summary>
        /// The reels are back with the tower on the middle reel: the free games begin.
        /// </summary>
        private void slotmachine_AfterReelAnimationFeatureStart(object sender, EventArgs e)
        {
            slotmachine.Feature = true;
            slotmachine.FeatureCount = PlayerLogic.FeatureFreeGames;
            player.Logic.UpdateFreispiele(PlayerLogic.FeatureFreeGames);
            player.Logic.FreispieleTotal = PlayerLogic.FeatureFreeGames;
            player.ActionUpdateFeature(true);
            UpdateFreeGamesText();

            state = GameState.Normal;
        }

        private void slotmachine_OnReelAnimationFeatureEndRotateSwitch(object sender, EventArgs e)
        {
            slotmachine.Feature = false;
            gameBar.FreeGames = false;
        }

        /// <summary>
        /// The feature is over: its total is booked and the bonus content unloaded.
        /// </summary>
        private void slotmachine_AfterReelAnimationFeatureEnd(object sender, EventArgs e)
        {
            state = GameState.FeatureWin;
            slotmachine.UnloadBonusContent();
            manager.SoundManager.StopMusicLoop();
            Collect();
            player.ActionUpdateFeature(false);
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
        /// Stars burst where the start dialog's button was touched.
        /// </summary>
        public void StartParticlesTouch(Vector2 position)
        {
            particles.Start(position);
        }

        /// <summary>
        /// Back from the menu: what was changed there (settings, name) is saved.
        /// </summary>
        private void menu_OnClose(object sender, EventArgs e)
        {
            PlayerAccount.Instance.SaveToIsolatedStorage();
            manager.SoundManager.ResumeMusicLoop();
        }

        /// <summary>
        /// The stars of a touch, drawn above the other widgets of the game.
        /// </summary>
        private class ParticleLayer : Widget
        {
            private ParticleStarSystem stars = new ParticleStarSystem();
            private Texture2D texture;

            public ParticleLayer(IWidgetManager manager, IWidget parent)
                : base(manager, parent)
            {
                stars.ParticleColor = Color.Gold;
            }

            public void Start(Vector2 position)
            {
                stars.Start(position, texture, 12, 0);
            }

            public override void LoadContent(ContentManager content)
            {
                texture = content.Load<Texture2D>("Textures/particleStar");
            }

            public override void Update(GameTime gameTime)
            {
                stars.Update(gameTime);
                base.Update(gameTime);
            }

            public override void Draw(SpriteBatch spriteBatch)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                try
                {
                    stars.Draw(spriteBatch);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }
    }
}
