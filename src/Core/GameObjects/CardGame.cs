/*
 * Runs a double-or-nothing card gamble as a widget, where the player guesses the colour of the
 * next card to climb a fixed ladder of prizes. StartLoading loads assets on a worker thread.
 * StartGame deals six previous cards and sets stake and prize from the starting points. The
 * colorState child then cycles colours until Select stops it, and SelectCard compares the colour
 * with nextCard. A correct guess turns the prize into the new stake and moves winIndex up
 * winValues, a wrong one zeroes everything, and winning the top prize wins the game. Update raises
 * AfterLoose or AfterWonGame from game-over timers, and StopGame fades out so DoAfterOutTransition
 * can free all content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core;
using VALLALIN.Core.GameObjects;
using VALLALIN.Core.Info;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Localization;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.UI2;
using VALLALIN.Core.SpriteBatchExt;
using System.Threading;

namespace VALLALIN.Core.GameObjects
{
    /// <summary> 
    /// Das Risiko-Kartenspiel.
    /// </summary> 
    public class CardGame : Widget
    {
        #region Textures
        /// <summary>
        /// Set by LoadContent from the core_cardgame content manager and cleared again in
        /// UnLoadContent.
        /// </summary>
        internal Texture2D textureBoard;
        internal Texture2D textureCard;
        internal Texture2D textureCardShadowed;
        internal Texture2D textureCardDeck;
        internal Texture2D textureCardSymbols;
        internal Texture2D textureCardCharacters;
        internal Texture2D textureWinBorder;
        internal Texture2D textureButtons;
        #endregion

        #region Interne Variablen
        /// <summary>
        /// The card the player must guess; it is the first entry of gameCards after dealing or
        /// AddCardToPrevious.
        /// </summary>
        private Card nextCard;
        private CardsWidget previousCardsWidget;
        private CardAnimation cardAnimation;
        /// <summary>
        /// Remaining deck; StartGame deals from its front and AddCardToPrevious takes one card per
        /// call.
        /// </summary>
        private List<Card> gameCards;

        /// <summary>
        /// Cycles through colours; Select reads the colour it stops on, and its collect-half event
        /// is re-raised as OnCollectHalf.
        /// </summary>
        private CardColorState colorState;

        /// <summary>
        /// gameover ends play, and gameWon separates the top-prize win from a loss or collect;
        /// together they pick the timer Update polls and the colours Draw uses.
        /// </summary>
        private bool gameover;
        private bool gameWon;
        private bool winAnimation;

        private SpriteFont fontStatus;
        private SpriteFont fontScore;
        private SpriteFont fontScoreHot;

        private FireWorksAnimationList fireWorks;

        /// <summary>
        /// Shown at the top of the board and rebuilt by UpdateStatusText after each change of
        /// state.
        /// </summary>
        private string statusText;
        /// <summary>
        /// risikoEinsatz is the current stake and risikoGewinn the prize a correct guess pays; Draw
        /// shows both below the top prize.
        /// </summary>
        private int risikoEinsatz;
        private int risikoGewinn;

        /// <summary>
        /// Static, so the flag is shared by every CardGame; the loading thread writes it and
        /// IsLoading reads it.
        /// </summary>
        private static bool isLoading;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gibt die Punkte des Spiels zurück.
        /// Besteht auch für den Fall, Spieler hat Runde gewonnen
        /// und ruft nicht nachträglich nochmal "GetPunkte" auf.
        /// </summary>
        public int Punkte { get { return punkte; } }

        public int Einsatz { get { return risikoEinsatz; } }
        public int Gewinn { get { return risikoGewinn; } }
        public int MaxGewinn { get { return risikoMaxGewinn; } }
        /// <summary>
        /// Needs a stake of at least 20, because integer halving of 19 gives 9; it is also blocked
        /// during a card animation or after game over.
        /// </summary>
        public bool CanCollectHalf { get { return !gameover && (risikoEinsatz / 2) >= 10 && !cardAnimation.Enabled; } }
        /// <summary>
        /// Collecting stays possible after a won game, but not after a loss or during a card
        /// animation.
        /// </summary>
        public bool CanCollect { get { return (!gameover || gameWon) && !cardAnimation.Enabled; } }
        public bool CanSelect { get { return !gameover && !cardAnimation.Enabled; } }
        public bool GameOver { get { return gameover; } }
        public bool WinAnimation { get { return winAnimation; } }
        public int OldPunkte { get { return oldPunkte; } }
        public bool GameWon { get { return gameWon; } }
        public static bool IsLoading { get { return isLoading; } }
        #endregion

        #region Risiko if-teravenstyle

        /// <summary>
        /// Supplies and shuffles the deck; previousCards holds the six cards shown by
        /// previousCardsWidget, newest first.
        /// </summary>
        CardFactory cards =  new CardFactory();
        List<Card> previousCards = new List<Card>();

        /// <summary>
        /// Must equal the last entry of winValues, because SelectCard ends the game as won only
        /// when the prize equals this value.
        /// </summary>
        int risikoMaxGewinn = 14000;
        /// <summary>
        /// Prize ladder in ascending order; a won round makes the current rung the stake and the
        /// next rung the prize.
        /// </summary>
        int[] winValues = new int[] { 15, 30, 60, 120, 240, 400, 800, 1200, 2000, 3200, 5200, 8400, 14000 };
        int punkte;
        int oldPunkte;
        /// <summary>
        /// Index into winValues of the current prize; SetWinValue sets it and NextWinValue advances
        /// it.
        /// </summary>
        int winIndex;

        /// <summary>
        /// gamecount is the step total and game the current step, both shown in the status text.
        /// </summary>
        int gamecount;
        int game;
        #endregion

        #region Events
        /// <summary>
        /// The After events fire from Update once the matching game-over timer reports its state.
        /// </summary>
        public event EventHandler OnCollectHalf;
        public event EventHandler OnWinRound;
        public event EventHandler OnLoose;
        public event EventHandler AfterLoose;
        public event EventHandler OnWonGame;
        public event EventHandler AfterWonGame;
        public event EventHandler OnExitGame;
        #endregion

        /// <summary>
        /// Child widgets use ManualLoading so LoadContent can load them from this game's content
        /// manager; fireWorks loads on demand instead.
        /// </summary>
        public CardGame(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            /// Cards 
            this.previousCardsWidget = new CardsWidget(manager, this);
            this.previousCardsWidget.Visible = false;
            this.previousCardsWidget.Position = new Vector2(30, 153);
            this.previousCardsWidget.ManualLoading = true;

            /// Animation 
            this.cardAnimation = new CardAnimation(manager, this);
            this.cardAnimation.Visible = false;
            cardAnimation.X = 344;
            cardAnimation.Y = 113;
            cardAnimation.ManualLoading = true;

            /// colorState 
            colorState = new CardColorState(manager, this);
            colorState.X = 260;
            colorState.Y = 328;
            colorState.Visible = false;
            colorState.ManualLoading = true;
            colorState.OnCollectHalf += buttonCollectHalf_OnClick;

            fireWorks = new FireWorksAnimationList(manager, this);
            fireWorks.LoadOnDemand = true;
            fireWorks.Visible = false;

            // die zwei Timer für das GameOver des Spiels.
            manager.Timer.AddTimer("gameover_verloren", TimeSpan.FromSeconds(2));
            // SelectCard starts one of these timers, and Update polls it to raise AfterLoose after
            // 2 seconds or AfterWonGame after 15.
            manager.Timer.AddTimer("gameover_gewonnen", TimeSpan.FromSeconds(15));

            // Win music lives in its own content manager so ReleaseWinContent can unload it apart
            // from the main assets; both use the default root directory.
            manager.CreateContent("core_cardgame_win", manager.ContentByName("default").RootDirectory);
            manager.CreateContent("core_cardgame", manager.ContentByName("default").RootDirectory);

            ContentName = "core_cardgame";
            ManualLoading = true;
        }

        public override void LoadContent(ContentManager content)
        {
            // The content argument is replaced by the core_cardgame manager, so everything loaded
            // here is freed together when DoAfterOutTransition unloads that manager.
            if (CanLoadContent)
            {
                content = manager.ContentByName("core_cardgame");

                fontScore = content.Load<SpriteFont>("Fonts/Cardgame/fontScore");
                fontStatus = content.Load<SpriteFont>("Fonts/Cardgame/fontStatus");
                fontScoreHot = content.Load<SpriteFont>("Fonts/Cardgame/fontScoreHot");

                // With root Content, FormatLocalizedTexture puts the current culture name first,
                // e.g. en/Textures/CardGame/cardgameboard.
                textureBoard = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Content", "Textures/CardGame/cardgameboard"));
                textureCard = content.Load<Texture2D>("Textures/CardGame/card");
                textureCardShadowed = content.Load<Texture2D>("Textures/CardGame/cardshadowed");
                textureCardDeck = content.Load<Texture2D>("Textures/CardGame/carddeck");
                textureCardSymbols = content.Load<Texture2D>("Textures/CardGame/cardsymbols");
                textureCardCharacters = content.Load<Texture2D>("Textures/CardGame/CardCharacters");
                textureWinBorder = content.Load<Texture2D>("Textures/CardGame/winborder");
                textureButtons = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Content", "Textures/CardGame/Buttons"));

                manager.SoundManager.LoadMusic(content, "CardGame/cardmusic");
                manager.SoundManager.LoadSound(content, "CardGame/cardcollect");

                manager.SoundManager.LoadSound(content, "CardGame/cardWin");            
                manager.SoundManager.LoadSound(content, "CardGame/cardLoose");

                // The children are loaded here because the constructor set them to ManualLoading.
                previousCardsWidget.ManualLoadContent(content);
                cardAnimation.ManualLoadContent(content);
                colorState.ManualLoadContent(content);
            }

            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            colorState.UnLoadContent();
            cardAnimation.UnLoadContent();
            previousCardsWidget.UnLoadContent();

            fontScore = null;
            fontStatus = null;
            fontScoreHot = null;

            textureBoard = null;
            textureCard = null;
            textureCardShadowed = null;
            textureCardDeck = null;
            textureCardSymbols = null;
            textureCardCharacters = null;
            textureWinBorder = null;

            // Sounds are removed by the short names that PlaySound and StopMusic use elsewhere in
            // this class.
            manager.SoundManager.RemoveMusic("cardmusic");
            manager.SoundManager.RemoveSound("cardcollect");

            manager.SoundManager.RemoveSound("cardWin");
            manager.SoundManager.RemoveSound("cardLoose");

            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Wenns gameover ist. 
            if (gameover)
            {
                // During game over only the timer for the outcome is polled: the won timer raises
                // AfterWonGame, the lost one AfterLoose.
                if (gameWon)
                {
                    if (manager.Timer.CheckTimerState("gameover_gewonnen"))
                    {
                        DoAfterWonGame();
                    }
                }
                else
                {
                    if (manager.Timer.CheckTimerState("gameover_verloren"))
                    {
                        DoAfterLoose();
                    }
                }
            }
            // Wenns nicht gameover ist. 
            else
            {
                // Restarts the colour cycle after a card animation ends, but only while colorState
                // is enabled and no fade is running; Collect, StopGame and a top win disable it.
                if (colorState.Enabled == true && colorState.Started == false && cardAnimation.Enabled == false && !InTransition)
                {
                    colorState.Start();
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();

            // The try/finally keeps Begin and End paired even if a draw call throws.
            try
            {
                spriteBatch.Draw(textureBoard, manager.ScreenRect, this.FadeColor);

                if (gameover && gameWon)
                    spriteBatch.Draw(textureWinBorder, new Vector2(567, 82), this.FadeColor);

                // Spacing is set on the shared font objects each frame, before the numbers are
                // drawn.
                fontScore.Spacing = (-2);
                fontScoreHot.Spacing = (-2);
                fontStatus.Spacing = 1;

                // isDisabled marks a loss or collect and draws gray at 60% alpha; isWin marks the
                // top-prize win and draws the top prize in the hot font and dark blue.
                bool isDisabled = gameover && !gameWon;
                bool isWin = gameover && gameWon;

                Color fontColorTransition = isDisabled ? Color.Gray : Color.Yellow;
                Color fontColorMultiplicated = isDisabled ? Color.Gray : isWin ? new Color(4, 3, 62) : Color.Yellow;

                SpriteFont MaxfontGewinn = isWin ? fontScoreHot : fontScore;

                // FormatNumber replaces any character the font lacks, or whitespace, with a
                // period; the three values stack at x 656 with scales 1, 0.9 and 0.8.
                TextHelper.DrawTextEx(spriteBatch, MaxfontGewinn, MultiLanguageSupport.FormatNumber(risikoMaxGewinn, MaxfontGewinn, "N0"), new Vector2((float)656, (float)105), TextAlignment.taCenter, 1f, fontColorMultiplicated * transitionPosition * (isDisabled ? 0.6f : 1f));
                TextHelper.DrawTextEx(spriteBatch, fontScore, MultiLanguageSupport.FormatNumber(risikoGewinn, fontScore, "N0"), new Vector2((float)656, (float)191), TextAlignment.taCenter, 0.9f, fontColorTransition * transitionPosition * (isDisabled ? 0.6f : 1f));
                TextHelper.DrawTextEx(spriteBatch, fontScore, MultiLanguageSupport.FormatNumber(risikoEinsatz, fontScore, "N0"), new Vector2((float)656, (float)263), TextAlignment.taCenter, 0.8f, fontColorTransition * transitionPosition * (isDisabled ? 0.6f : 1f));

                if (statusText != "")
                    TextHelper.DrawTextEx(spriteBatch, fontStatus, statusText, new Vector2(336, 43), TextAlignment.taCenter, 1f, Color.Yellow * transitionPosition);
            }
            finally
            {
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }

        public override void AddedToManager()
        {
            // Registers the children with the manager as separate widgets; RemovedFromManager
            // removes them in the same order.
            manager.AddWidget(this.previousCardsWidget);
            manager.AddWidget(this.cardAnimation);
            manager.AddWidget(this.colorState);
            manager.AddWidget(this.fireWorks);
            base.AddedToManager();
        }

        public override void RemovedFromManager()
        {
            manager.RemoveWidget(this.previousCardsWidget);
            manager.RemoveWidget(this.cardAnimation);
            manager.RemoveWidget(this.colorState);
            manager.RemoveWidget(this.fireWorks);
            base.RemovedFromManager();
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            #region Android BACK
            // On MonoGame's Android backend the hardware back key reports as GamePad Back, and
            // OnExitGame is raised whenever it reads as pressed.
            if (Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One).Buttons.Back == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
            {
                
                if (OnExitGame != null)
                {
                    OnExitGame(this, EventArgs.Empty);
                }
            }
            #endregion

            base.HandleInput(touchState, gestures);
        }

        public override void FadeInTransition(TimeSpan time)
        {
            // cardAnimation is not faded in here; StartGame keeps it hidden until a guess starts
            // it.
            previousCardsWidget.FadeInTransition(time);
            colorState.FadeInTransition(time);

            base.FadeInTransition(time);
        }

        public override void FadeOutTransition(TimeSpan time)
        {
            previousCardsWidget.FadeOutTransition(time);
            cardAnimation.FadeOutTransition(time);
            colorState.FadeOutTransition(time);

            base.FadeOutTransition(time);
        }

        protected override void DoAfterInTransition()
        {
            // Play starts only after the fade-in: the previous cards start, and colorState is
            // enabled so Update can restart it after each animation.
            previousCardsWidget.Start();

            colorState.Enabled = true;
            colorState.Start();

            base.DoAfterInTransition();
        }

        protected override void DoAfterOutTransition()
        {
            //Momentan ist das Spiel modal. Dh., es kann NUR OnExitGame aufgerufen 
            //werden. Somit kann auch auch den Stoppen von Musik und Fadeout hier machen.

            ReleaseWinContent();
            // UnLoadContent only drops references; unloading the core_cardgame manager then frees
            // the assets it loaded.
            UnLoadContent();
            manager.ContentByName("core_cardgame").Unload();


            // Forces a collection and waits for finalizers so memory from the unloaded assets is
            // reclaimed before the base transition runs.
            GC.Collect();
            GC.WaitForPendingFinalizers();


            base.DoAfterOutTransition();
        }

        #region Hilfsmethoden

        /// <summary>
        /// Lädt die Inhalte des Spiels in einem eigenen Thread.
        /// </summary>
        public void StartLoading()
        {
            // Both flags are set before the thread starts, so they already read true when
            // StartLoading returns; ThreadLoadingContent clears them afterwards.
            manager.InGameLoading = true;
            isLoading = true;
            Thread loadingThread = new Thread(new ThreadStart(ThreadLoadingContent));
            loadingThread.Start();
        }

        protected void ThreadLoadingContent()
        {
            // Runs on the worker thread, and the flags are cleared only after loading returns.
            ManualLoadContent(manager.ContentByName("core_cardgame"));
            isLoading = false;
            manager.InGameLoading = false;
        }

        /// <summary>
        /// Startet Spiel initial. 
        /// </summary>
        /// <param name="punkteGewinn">Die Punkte, mit denen das Spiel beginnt.</param>
        public void StartGame(int punkteGewinn)  
        {
             // Resets the outcome flags and the ladder position so each call begins a fresh game.
             gameover = false;
             gameWon = false;
             winIndex = 0;             
             punkte = punkteGewinn;
             oldPunkte = punkteGewinn;

             // neu mischen
             cards.Shuffle();
             cards.Shuffle();

             // Karten holen.
             gameCards = cards.GetCards();

             // bisherige Karten anlegen (6) 
             previousCards.Clear();

             // Deals the first six cards to the previous-card row and removes them; the seventh
             // becomes nextCard, so the deck needs at least seven cards.
             for (int i = 0; i <= 5; i++)
             {               
                 previousCards.Add(gameCards[i]);
             }
             gameCards.RemoveRange(0, 6);
             nextCard = gameCards[0];

             previousCardsWidget.UpdateCards(previousCards);

             /// Aktuellen Punkte setzen                      
             risikoEinsatz = punkteGewinn;

             /// einsatz > gewinn setzen, somit wird schon bei Spielbeginn winValues angehoben.
             risikoGewinn = SetWinValue(risikoEinsatz);
             // Example: starting with 25 points, SetWinValue picks 30 at index 1, so gamecount is
             // 13 + 1 - 1 = 13 and game starts at 1.
             gamecount = winValues.Length + 1 - winIndex;
             game = 1;
            
             /// Karte zum Risiko auswählen ausschalten
             cardAnimation.Visible = false;

             // Texte aktualisieren
             UpdateStatusText();

             manager.SoundManager.PlayMusic("cardmusic", true);

             // Play begins in DoAfterInTransition once this 200 ms fade-in ends.
             FadeInTransition(TimeSpan.FromMilliseconds(200));
             winAnimation = false;
         }

         /// <summary>
         /// Beendet das Spiel. 
         /// </summary>
         public void StopGame()
         {
             // DoAfterOutTransition runs after this fade and unloads all game and win content.
             FadeOutTransition(TimeSpan.FromMilliseconds(200));

             /// Karte zum Risiko auswählen ausschalten
             cardAnimation.Visible = false;
             colorState.Enabled = false;
             this.fireWorks.StopAnimation();

             manager.SoundManager.StopMusic("cardmusic");
             manager.SoundManager.StopMusic("CardWinMusic");

             manager.FocusWidget(Parent);
         }

         /// <summary>
         /// Select Source kommt zu 99% aus dem AnimationsTimer
         /// </summary>
         public void Select()
         {
             // colorState.Stop takes CardColor by reference and can replace it with the colour it
             // stopped on; if it does not, Rot remains.
             CardGameColor CardColor = CardGameColor.Rot;
             this.colorState.Stop(ref CardColor);
             this.SelectCard(CardColor);
         }

         /// <summary>
         /// Lets a caller pass a colour directly instead of stopping the colour cycle.
         /// </summary>
         public void Select(CardGameColor color)
         {
             this.SelectCard(color);
         }

         /// <summary>
         /// CollectHalf löst halber Einsatz ausgeben aus. Für diesen Fall
         /// wird der Einsatz halbiert und der Gewinn die nächste Stufe darüber.
         /// Ob Spiel möglich ist, wird VORHER geprüft. Aber evtl. wird sicherheitshalber
         /// trotzdem nochmla auf <i>punkte</i> 10 geprüft.
         /// </summary>
         /// <param name="collect">Gibt die ausgegebenen Punkte zurück</param>
         public void CollectHalf(ref int collect)
         {
             // collect stays 0 when the stake is 10 or less, so the caller pays nothing out.
             collect = 0;

             // For a stake of 50 the new stake is 25 and the prize 30, the next rung as at the
             // start; collect and punkte hold the remaining stake, so the caller works out the
             // amount paid out.
             if (risikoEinsatz > 10)
             {
                 /// neuen Einsatz holen und neuen Gewinn anheben
                 risikoEinsatz = Math.Max(risikoEinsatz / 2, 10);
                 // SetWinValue also resets winIndex to the rung above the halved stake, so later
                 // wins climb the ladder from there.
                 risikoGewinn = SetWinValue(risikoEinsatz);
                 // The prize moved down the ladder, so the total of steps grows with it.
                 gamecount = winValues.Length + game - winIndex;
                 UpdateStatusText();

                 collect = risikoEinsatz;
                 // hier wird direkt das Ergebnis angezeigt
                 punkte = risikoEinsatz;

                 manager.SoundManager.PlaySoundNew("CardCollectHalf");
             }
         }

        /// <summary>
        /// Collect beendet das Spiel, sofern es nicht bereits gewonnen wurde.
        /// </summary>
        public void Collect()
        {
            // Ignored after a won game, where punkte already holds the top prize; otherwise play
            // ends and punkte keeps its current value.
            if (!GameWon)
            {
                manager.SoundManager.PlaySound("cardcollect", false);

                // With gameWon still false, Update now polls the lost timer.
                gameover = true;
                colorState.Enabled = false;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Each Do helper raises its event only when a handler is attached.
        /// </summary>
        protected void DoOnWinRound()
        {            
            if (this.OnWinRound != null)
                this.OnWinRound(this, EventArgs.Empty);
        }

        protected void DoOnLoose()
        {            
            if (this.OnLoose != null)
                this.OnLoose(this, EventArgs.Empty);
        }

        protected void DoOnWonGame()
        {            
            if (this.OnWonGame != null)
                this.OnWonGame(this, EventArgs.Empty);
        }

        protected void DoOnExitGame()
        {            
            if (this.OnExitGame != null)
                this.OnExitGame(this, EventArgs.Empty);
        }

        protected void DoAfterWonGame()
        {            
            if (this.AfterWonGame != null)
                this.AfterWonGame(this, EventArgs.Empty);
        }

        protected void DoAfterLoose()
        {            
            if (this.AfterLoose != null)
                this.AfterLoose(this, EventArgs.Empty);
        }
        #endregion

       

        /// <summary>
        /// AddCardToPrevious läd neue Karte aus den Stapeln und fügt in die bisher 
        /// vorherigen Karten ein.
        /// </summary>
        internal void AddCardToPrevious()
        {
            // erste Aktion - letzte Karte aus Previous löschen
            previousCards.RemoveAt(previousCards.Count - 1);
            // erste Aktion - erste Karte aus CurrentCards in previous Cards einfügen
            previousCards.Insert(0, gameCards[0]);

            // Requires at least two cards in gameCards, one moving into previousCards and the next
            // becoming nextCard; previousCards keeps its count because one card is dropped and one
            // inserted.
            gameCards.RemoveAt(0);
            nextCard = gameCards[0];
            previousCardsWidget.UpdateCards(previousCards);
        }

        protected void SelectCard(CardGameColor color)
        {
            // A guess wins only when the colour matches nextCard exactly.
            bool won = nextCard.Color == color;

            if (won)
            {
                this.cardAnimation.Start(nextCard, CardAnimationType.Win);
                manager.SoundManager.PlaySoundNew("cardWin");

                //// Teste auf max
                if (risikoGewinn == risikoMaxGewinn)
                {
                    // Top rung won: gameover is set before UpdatePunkte runs, so that call changes
                    // nothing and punkte keeps the maximum set here.
                    punkte = risikoMaxGewinn;

                    gameover = true;
                    gameWon = true;

                    // OnWonGame fires before the won timer starts; Update raises AfterWonGame once
                    // that timer reports.
                    this.DoOnWonGame();

                    manager.Timer.StartTimer("gameover_gewonnen");
                    this.colorState.Enabled = false;

                    // Loads the win music from the separate win content manager and starts the
                    // fireworks.
                    LoadWinContent();
                    winAnimation = true;
                    manager.SoundManager.StopMusic("cardmusic");
                    manager.SoundManager.PlayMusic("CardWinMusic", false);

                    UpdateStatusText();
                }
            }
            else
            {
                // On a loss only the card music stops here; zeroing and game-over handling follow
                // after UpdatePunkte.
                this.cardAnimation.Start(nextCard, CardAnimationType.Loose);
                manager.SoundManager.StopMusic("cardmusic");
                manager.SoundManager.PlaySoundNew("cardLoose");
            }


            // Must run while gameover is still false; on a loss it zeroes stake, prize and punkte
            // before the game-over flag is set below.
            UpdatePunkte(won);

            if (!gameover)
            {
                if (won)
                {
                    DoOnWinRound();
                }
                else
                {
                    gameover = true;

                    // Update raises AfterLoose once this 2-second timer reports.
                    manager.Timer.StartTimer("gameover_verloren");

                    this.DoOnLoose();

                    UpdateStatusText();
                }
            }
        }

        protected void UpdatePunkte(bool won)
        {
            if (!gameover)
            {
                if (won)
                {
                    // winIndex still points at the prize just won, so it becomes the stake; e.g.
                    // stake 15 with prize 30 at index 1 becomes stake 30 with prize 60 and game 2.
                    risikoEinsatz = winValues[winIndex];
                    risikoGewinn = NextWinValue();
                    punkte = risikoEinsatz;
                    game++;
                }
                else
                {
                    punkte = 0;
                    risikoEinsatz = 0;
                    risikoGewinn = 0;
                }
                UpdateStatusText();
            }
        }

        /// <summary>
        /// Finds the first rung strictly greater than punkte and stores its index in winIndex, so
        /// 15 returns 30 at index 1. At 14000 or more no rung is greater, and it returns 0 with
        /// winIndex 0.
        /// </summary>
        protected int SetWinValue(int punkte)
        {
            for (int i = winValues.GetLowerBound(0); i <= winValues.GetUpperBound(0); i++)
            {
                if (winValues[i] > punkte)
                {
                    winIndex = i;
                    return winValues[i];
                }
            }
            winIndex = 0;
            return 0;
        }

        protected int NextWinValue()
        {
            // Moves to the next rung; past the last entry it resets winIndex to 0 and returns 0.
            winIndex++;

            if ((winIndex >= winValues.GetLowerBound(0)) && (winIndex <= winValues.GetUpperBound(0)))
            {
                return winValues[winIndex];
            }
            else
            {
                winIndex = 0;
                return 0;
            }
        }

        /// <summary>
        /// Re-raises colorState's collect-half event as this game's OnCollectHalf.
        /// </summary>
        protected void buttonCollectHalf_OnClick(object sender, EventArgs e)
        {
            if (this.OnCollectHalf != null)
                this.OnCollectHalf(this, EventArgs.Empty);
        }

        #region Win Music

        protected void LoadWinContent()
        {
            manager.SoundManager.LoadMusic(manager.ContentByName("core_cardgame_win"), "CardGame/CardWinMusic");            
            this.fireWorks.StartAnimation();
        }

        protected void ReleaseWinContent()
        {
            // Frees the win music and its content manager; DoAfterOutTransition calls this whether
            // or not a win loaded them.
            manager.SoundManager.RemoveMusic("CardWinMusic");
            manager.ContentByName("core_cardgame_win").Unload();            
        }



        protected void UpdateStatusText()
        {
            if (!gameover)
            {
                // gamble_step is formatted with the current step and the total; a key missing from
                // a registered culture comes back as the key name.
                statusText = string.Format(MultiLanguageSupport.GetLocalizedString("gamble_step"), game.ToString(), gamecount.ToString());
                return;
            }

            // After game over the text reports either a loss, which also covers collecting, or the
            // top-prize win.
            if (!gameWon)
            {
                statusText = MultiLanguageSupport.GetLocalizedString("gamble_lost");
                return;
            }

            statusText = MultiLanguageSupport.GetLocalizedString("gamble_win");
        }
        #endregion
    }
}
