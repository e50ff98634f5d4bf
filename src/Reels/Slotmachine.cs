/*
 * Runs a five-reel slot machine widget. Start draws a result and computes its wins before the
 * reels move. Update then drives a state machine from Starting through Spinning, Mystery, Finished
 * and Animation back to Ready, while Draw clips the reels to their windows with a stencil mask.
 * When all reels stop, mystery and wild-row substitutions are applied, wins are recomputed, and
 * win animations load on a worker thread whose two flags Update polls. Named timers registered in
 * Initialize pace the gaps between states, and events such as OnWin, OnFinished and AfterWin
 * report progress to the owner. While a reel tilt or feature rotation plays, PostRender draws the
 * machine into an off-screen target, and Draw shows that texture through the active animation's 2D
 * or 3D matrix.
 */
#region Using Statements

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using VALLALIN.Logic;
using VALLALIN.Objects;
using VALLALIN.Core.Sound;
using VALLALIN.GameScreens;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Localization;
using VALLALIN.Core.Logic;

using SlotSymbol = VALLALIN.Logic.SlotSymbol;

#endregion

namespace VALLALIN.Reels
{
    public class Slotmachine : Widget
    {
        /// <summary>
        /// Indexed by SlotSymbol value: LoadContent adds one texture for each symbol 0 to 14 in
        /// order, so position i holds symbol i.
        /// </summary>
        private List<Texture2D> slotSymbols = new List<Texture2D>();
        private List<Texture2D> slotSymbolsBlur = new List<Texture2D>();
        private Texture2D textureReels;
        private Texture2D textureLight;

        /// <summary>
        /// Five reels built by InitLines, left to right; index 2 is the middle reel, which
        /// StartSlotsSpinning leaves standing during the feature.
        /// </summary>
        private List<SlotLine> slotLines;

        /// <summary>
        /// The current result; Start generates it and Update may replace mystery cells or apply the
        /// wild row before wins are shown.
        /// </summary>
        private SlotMatrix stopValues;
        /// <summary>
        /// Copied from stopValues by Start outside the feature and by the Feature setter on entry,
        /// so it keeps the last base-game result, which the feature-end rotation restores onto the
        /// reels.
        /// </summary>
        private SlotMatrix oldStopValues;

        private PayLines payLines;
        /// <summary>
        /// Filled from the win result by payLines.ToSlotMap in Start, one cell per reel and row.
        /// </summary>
        private int[,] animationMap;
        private PARS parSheet = new PARS();
        private SlotMachineState slotState;
        private WinLines winLines;
        /// <summary>
        /// Copied from payLines.WinAlert when the Finished state starts a win; while true, the
        /// Animation state waits for the animation_wait timer before starting the win lines.
        /// </summary>
        private bool winalert;
        /// <summary>
        /// Empty until the first base-game spin plays reel music; StopReelRunSound uses the empty
        /// value to skip stopping anything.
        /// </summary>
        private string reelrunAsset = "";

        private AnimationPlayer aniPlayer;
        private SlotAnimations slotAnimations;
        private SlotAnimationsOverlay slotAnimationsOverlay;
        /// <summary>
        /// Reset by Start; keeps the Animation state from starting the win animation more than once
        /// per spin.
        /// </summary>
        private bool animationStarted;
        /// <summary>
        /// True only after Stop was called during Spinning, until the next Start clears it.
        /// </summary>
        private bool stopped;
        private bool feature;
        /// <summary>
        /// Handshake with the loading thread: LoadSlotAnimations sets animationLoading, the thread
        /// or the no-win path sets animationLoadingDone, and the Spinning state consumes done and
        /// clears it.
        /// </summary>
        private bool animationLoading;
        private bool animationLoadingDone;
        /// <summary>
        /// True only while PostRender is redrawing into renderTarget, so Draw takes its normal path
        /// and leaves out the win text.
        /// </summary>
        private bool postRenderDraw;
        /// <summary>
        /// Set when LoadSlotAnimations finds wins; StopSlotAnimation tears down only while it is
        /// true and then clears it.
        /// </summary>
        private bool winanimation;
        /// <summary>
        /// Off-screen copy of the reel area, drawn by PostRender and shown transformed by
        /// DoPostRender.
        /// </summary>
        private RenderTarget2D renderTarget;
        private BasicEffect basicEffect;

        /// <summary>
        /// The animation whose matrix DoPostRender applies; each Start method sets it together with
        /// PostRenderOnly, and each finished handler clears it only if it is still the sender.
        /// </summary>
        private IMatrixObject activeReelAnimation;
        private ReelWinAnimation aniReelWin = new ReelWinAnimation();
        private FeatureReelStartAnimation aniReelFeatureStart = new FeatureReelStartAnimation();
        private FeatureReelEndAnimation aniReelFeatureEnd = new FeatureReelEndAnimation();

        private WinTextAnimation textAnimation;
        private DepthStencilState stencilMask;
        private DepthStencilState stencilTexture;
        private TowerSymbolsAnimation towerSymbolAnimation;
        private MysterRevealsAnimation mysteryRevealsAnimation;
        private FeatureDialogbox dlgBox;
        private GameStatusMessageWidget statusText;
        /// <summary>
        /// Set when a mystery reveal was applied this spin, so the stop sequence passes through the
        /// Mystery state.
        /// </summary>
        private bool mystery;
        /// <summary>
        /// Set by StartWinAnimation; Update calls StartGPlus once the animation_start timer has run
        /// out.
        /// </summary>
        private bool startwin;

        public List<Texture2D> Texture_SlotSymbols { get { return slotSymbols; } }
        public List<Texture2D> Texture_SlotSymbolsBlur { get { return slotSymbolsBlur; } }

        public Texture2D Texture_Light { get { return textureLight; } }

        public List<SlotLine> SlotLines { get { return slotLines; } }

        public PayLines PayLines { get { return payLines; } }

        /// <summary>
        /// Player object handling credits etc
        /// </summary>
        public Player Player { get; set; }

        /// <summary>
        /// Should the machine start automatically
        /// </summary>
        public bool AutoStart;

        /// <summary>
        /// Is Slotmachine currently stopped
        /// </summary>
        public bool Stopped
        {
            get { return stopped; }
        }

        public SlotMachineState SlotState { get { return slotState; } }

        public SlotAnimations SlotAnimations { get { return slotAnimations; } }

        public AnimationPlayer AnimationPlayer { get { return aniPlayer; } }

        /// <summary>
        /// Details of numbers of symbol per reel.
        /// </summary>
        public SlotMatrix StopValues { get { return stopValues; } }

        public PARS PARSheet { get { return parSheet; } }

        /// <summary>
        /// Reports 0 throughout the feature, whatever the pay lines counted.
        /// </summary>
        public int ScatterCount 
        {
            get
            {
                if (Feature)
                    return 0;
                return payLines.ScatterCount;
            }
        }

        /// <summary>
        /// Start takes one off for each feature spin, and a wild row during the feature adds one
        /// back.
        /// </summary>
        public int FeatureCount { get; set; }

        /// <summary>
        /// Currently a one/free game feature
        /// </summary>
        public bool Feature 
        {
            get { return feature; }
            // Acts only on a change: passes the flag to win lines, pay lines and the tower
            // animation, and on entering the feature saves the current result as the base-game
            // result to restore later.
            set
            {
                if (feature != value)
                {
                    feature = value;

                    winLines.Feature = value;
                    payLines.Feature = value;
                    towerSymbolAnimation.Feature = value;

                    if (value)
                    { /* save old stop values */
                        stopValues.CopyTo(oldStopValues);
                    }
                }
            }
        }

        public FeatureDialogbox DialogBox { get { return dlgBox; } }

        /// <summary>
        /// Not assigned in this class; the owner must set it before StopSlotAnimation or StartGPlus
        /// dereference it.
        /// </summary>
        public Spotlights Spotlights;

        /// <summary>
        /// When true, Draw shows the render-target image through activeReelAnimation instead of
        /// drawing the reels directly, and PostRender refreshes that image.
        /// </summary>
        public bool PostRenderOnly;



        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="manager"></param>
        public Slotmachine(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // The reels must exist before SlotAnimations is built, since it receives this list.
            slotLines = new List<SlotLine>();
            InitLines();

            stopValues = new SlotMatrix();
            oldStopValues = new SlotMatrix();

            payLines = new PayLines();
            animationMap = new int[5, 3];

            aniPlayer = new AnimationPlayer(manager, this);
            aniPlayer.Visible = true;

            slotAnimations = new SlotAnimations(manager, this, aniPlayer, slotLines);
            slotAnimations.Visible = true;

            slotAnimationsOverlay = new SlotAnimationsOverlay(manager, this, slotAnimations);
            slotAnimationsOverlay.Visible = true;

            winLines = new WinLines(manager, this, payLines);
            winLines.Visible = false;

            // The win lines drive the end of a win: each line animation forwards OnLineWin, the
            // end of the sequence returns the machine to Ready, and the start of the loop raises
            // AfterWin.
            winLines.OnWinLineAnimation += new EventHandler<WinLineEventArgs>(DoOnWinLineAnimation);
            winLines.OnAnimationFinished += new EventHandler(DoOnWinLinesAnimationFinished);
            winLines.OnAnimationStartLoop += new EventHandler(DoOnWinLinesAnimationLoopStart);

            textAnimation = new WinTextAnimation(manager, this);
            textAnimation.Visible = false;
            textAnimation.ManualLoading = true;

            towerSymbolAnimation = new TowerSymbolsAnimation(this);
            mysteryRevealsAnimation = new MysterRevealsAnimation(this);

            dlgBox = new FeatureDialogbox(manager, this);
            dlgBox.Visible = false;

            statusText = new GameStatusMessageWidget(manager, this);
            statusText.Position = new Vector2(508, 372);
            statusText.Visible = false;

            aniReelWin.OnFinished += new EventHandler(aniReelWin_OnFinished);
            aniReelFeatureStart.OnRotateSwitch += new EventHandler(aniReelFeatureStart_OnRotateSwitch);
            aniReelFeatureStart.OnFinished += new EventHandler(aniReelFeatureStart_OnFinished);
            // aniReelFeatureEnd gets two rotate-switch handlers; delegates run in subscription
            // order, so the reels are restored to oldStopValues before
            // OnReelAnimationFeatureEndRotateSwitch is raised.
            aniReelFeatureEnd.OnRotateSwitch += new EventHandler(aniReelFeatureStart_OnRotateSwitch);
            aniReelFeatureEnd.OnFinished += new EventHandler(aniReelFeatureEnd_OnFinished);
            aniReelFeatureEnd.OnRotate += new EventHandler(aniReelFeatureEnd_OnRotate);
            aniReelFeatureEnd.OnRotateSwitch += new EventHandler(aniReelFeatureEnd_OnRotateSwitch);

            // init winanimation content-container
            manager.CreateContent("winanimation", "Content");
        }

        public override void Initialize()
        {
            // The 5 by 3 size matches the reel maps used throughout.
            parSheet.Initialize(5, 3);

            // Timers are looked up by name later; the StartTimer calls in Update pass their own
            // durations for finished_wait and animation_wait, while animation_start runs with the
            // 600 ms registered here.
            manager.Timer.AddTimer("finished_wait", TimeSpan.FromMilliseconds(320));
            manager.Timer.AddTimer("animation_wait", TimeSpan.FromSeconds(2));
            manager.Timer.AddTimer("animation_delay", TimeSpan.FromMilliseconds(500));
            manager.Timer.AddTimer("animation_start", TimeSpan.FromMilliseconds(600));

            foreach (SlotLine line in slotLines)
                line.Initialize();

            // Gives the status widget its idle text before the first spin.
            UpdateStatus_GameOver();

            base.Initialize();
        }

        /// <summary>
        /// Load content
        /// </summary>
        /// <param name="content"></param>
        public override void LoadContent(ContentManager content)
        {
            textureReels = content.Load<Texture2D>("Backgrounds/Reels");
            textureLight = content.Load<Texture2D>("Textures/blank");

            Texture_SlotSymbols.Clear();
            Texture_SlotSymbolsBlur.Clear();
            // The count of 15 ties textures to SlotSymbol values 0 to 14, with each asset name
            // taken from SlotInfo.
            for (int i = 0; i < 15; i++)
            {
                String count = SlotInfo.SlotSymbolName((SlotSymbol)i);
                Texture_SlotSymbols.Add(content.Load<Texture2D>("Symbols/Low/" + count));
                Texture_SlotSymbolsBlur.Add(content.Load<Texture2D>("Symbols/Low/" + count));
            }

            foreach (SlotLine line in slotLines)
                line.LoadContent(content);

            towerSymbolAnimation.LoadContent(content);
            mysteryRevealsAnimation.LoadContent(content);
            statusText.LoadContent(content);

            // Sized to the virtual screen and given a stencil buffer, because Draw's reel-window
            // masking also runs when PostRender draws into this target.
            renderTarget = new RenderTarget2D(manager.GraphicsDevice,
                SpriteBatchExtension.VirtualWidth, SpriteBatchExtension.VirtualHeight, false,
                manager.GraphicsDevice.PresentationParameters.BackBufferFormat,
                DepthFormat.Depth24Stencil8);

            basicEffect = new BasicEffect(manager.GraphicsDevice);
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;

            InitRenderStateObjects();

            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            mysteryRevealsAnimation.ReleaseContent();
            towerSymbolAnimation.UnloadContent();

            statusText.UnLoadContent();

            renderTarget.Dispose();
            renderTarget = null;
            basicEffect.Dispose();

            ReleaseRenderStateObjects();

            base.UnLoadContent();
        }

        /// <summary>
        /// Manual load of dialog content
        /// </summary>
        /// <param name="content"></param>
        public void LoadBonusContent(ContentManager content)
        {
            dlgBox.ManualLoadContent(content);
        }

        public void UnloadBonusContent()
        {
            dlgBox.UnLoadContent();
            // Forces a full collection and waits for finalizers, so the dialog's released
            // resources are reclaimed before play goes on.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Updates every child each frame, then runs one pass of the state machine; the state
        /// checks are separate ifs, so a state set early in the pass is handled further down in the
        /// same pass.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            dlgBox.Update(gameTime);

            aniReelWin.Update(gameTime);
            aniReelFeatureStart.Update(gameTime);
            aniReelFeatureEnd.Update(gameTime);

            foreach (SlotLine line in slotLines)
                line.Update(gameTime);
            aniPlayer.Update(gameTime);
            slotAnimations.Update(gameTime);
            slotAnimationsOverlay.Update(gameTime);
            winLines.Update(gameTime);
            textAnimation.Update(gameTime);
            towerSymbolAnimation.Update(gameTime);
            mysteryRevealsAnimation.Update(gameTime);
            statusText.Update(gameTime);

            // Start only sets Starting, so the reels begin spinning on the next Update.
            if (slotState == SlotMachineState.Starting)
            {
                StartSlotsSpinning();
            }
            if (slotState == SlotMachineState.Spinning)
            {
                // This local shadows the field and is set as soon as some reel has not stopped;
                // the block below runs only once every reel reports Stopped.
                bool stopped = false;
                foreach (SlotLine line in slotLines)
                {
                    if (!line.Stopped)
                    {
                        stopped = true;
                        break;
                    }
                }

                if (!stopped)
                {
                    // First frame after all reels stop: finish the result and begin loading
                    // animations. The return skips the remaining state checks and base.Update for
                    // this frame; later frames fall into the branches below while loading runs.
                    if (!animationLoading && !animationLoadingDone)
                    {
                        if (stopValues.HasMystery(Feature))
                        {
                            mysteryRevealsAnimation.Symbol = stopValues.ApplyMystery();

                            // Wins were computed in Start before the spin. They must be computed
                            // again after mystery symbols are replaced. During free spins, and when
                            // the wild row applies outside them, the wild-row branches below
                            // compute them instead.
                            if (!feature && (!stopValues.WildFeature || stopValues.ScatterCount >= 2))
                            {
                                payLines.CalculateWinning(stopValues, false);
                            }
                            mystery = true;
                        }

                        // Outside the feature the wild row applies only with fewer than two
                        // scatters; during the feature it is applied on every spin. Each branch
                        // recomputes wins after changing the result.
                        if (stopValues.WildFeature && !feature && stopValues.ScatterCount < 2)
                        {
                            stopValues.ApplyWildRow();
                            payLines.CalculateWinning(stopValues, false);
                        }

                        if (feature) 
                        {
                            stopValues.ApplyWildRow();
                            payLines.CalculateWinning(stopValues, false);
                        }

                        // The reel music ends once the reels are down, before any win sound
                        // starts.
                        manager.SoundManager.StopMusic(reelrunAsset);

                        LoadSlotAnimations();
                        return;
                    }
                    else if (animationLoadingDone)
                    {
                        // Clearing done here means the next spin starts again with both flags
                        // false.
                        animationLoadingDone = false;

                        slotState = SlotMachineState.Finished;

                        if (mystery)
                        {
                            mystery = false;
                            mysteryRevealsAnimation.Start();
                            // The mystery reveal gets 1000 ms on its own; the Mystery state then
                            // runs the wild-row checks before moving to Finished.
                            manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(1000));
                            slotState = SlotMachineState.Mystery;
                            manager.SoundManager.PlaySound("barrel");
                        }
                        else
                        {
                            // The wait before wins are shown depends on what stopped: 2370 ms for
                            // a wild row in the feature, which also adds one free spin, 1370 ms
                            // for a wild row in the base game, 1200 ms for two or more scatters,
                            // and 320 ms otherwise.
                            if (stopValues.WildFeature && stopValues.ScatterCount < 2)
                            {

                                towerSymbolAnimation.StartAnimation();
                                manager.SoundManager.PlayMusic("towerfeature");

                                if (feature)
                                {
                                    DialogBox.Show(FeatureDlgType.MoreFreeSpins);
                                    FeatureCount += 1;
                                    Player.ActionUpdateFreispiele(1);
                                    ((GameScreen)Parent).UpdateFreeGamesText();
                                    manager.SoundManager.PlaySound("morefreespins");
                                    manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(2370));
                                }
                                else
                                {
                                    manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(1370));
                                }
                            }
                            else if (stopValues.ScatterCount > 1)
                            {
                                manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(1200));
                            }
                            else
                            {
                                manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(320));
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }

            /* after all reels have stopped, check for end of animation */
            if (slotState == SlotMachineState.Mystery)
            {
                if (manager.Timer.CheckTimerState("finished_wait"))
                {
                    manager.Timer.ResetTimerState("finished_wait");

                    // Same wild-row handling as the non-mystery path above, run only after the
                    // reveal's 1000 ms have passed.
                    if (stopValues.WildFeature && stopValues.ScatterCount < 2)
                    {
                        towerSymbolAnimation.StartAnimation();
                        manager.SoundManager.PlayMusic("towerfeature");

                        if (feature)
                        {
                            DialogBox.Show(FeatureDlgType.MoreFreeSpins);
                            FeatureCount += 1;
                            Player.ActionUpdateFreispiele(1);
                            ((GameScreen)Parent).UpdateFreeGamesText();
                            manager.SoundManager.PlaySound("morefreespins");
                            manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(2370));
                        }
                        else
                        {
                            manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(1370));
                        }
                    }
                    else
                    {
                        manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(320));
                    }

                    slotState = SlotMachineState.Finished;
                }
            }

            if (slotState == SlotMachineState.Finished)
            {
                if (manager.Timer.CheckTimerState("finished_wait"))
                {
                    // A more-free-spins dialog shown during the wait is closed before wins are
                    // presented.
                    if (DialogBox.Visible)
                    {
                        DialogBox.Hide(false);
                    }

                    // Any win moves to Animation. A spin without wins returns straight to Ready
                    // through the same handler the win lines raise when their animation ends, and
                    // asks the account to refresh credits.
                    if (payLines.WinCount != 0)
                    {
                        DoWin();
                        StartSlotAnimationByMap();
                        slotState = SlotMachineState.Animation;

                        winalert = payLines.WinAlert;
                        if (winalert)
                        {
                            manager.SoundManager.PauseMusicLoop();
                            manager.SoundManager.PlaySound("winalert");
                            // 2.198 s, during which the winalert sound plays with the music loop
                            // paused.
                            manager.Timer.StartTimer("animation_wait", TimeSpan.FromSeconds(2.200f - 0.002f));
                            DoWinAlert();
                        }
                    }
                    else
                    {
                        DoOnWinLinesAnimationFinished(this, EventArgs.Empty);

                        PlayerAccount.Instance.Net_UpdateCredits();
                    }
                }
            }

            if (slotState == SlotMachineState.Animation)
            {
                // Without a win alert the win lines start on the first Animation frame; with one
                // they wait for animation_wait.
                if (winalert == false || manager.Timer.CheckTimerState("animation_wait"))
                {
                    if (!animationStarted)
                    {
                        StartWinAnimation();
                        winLines.PlayAnimation();
                        animationStarted = true;

                        // callback
                        DoOnStartWinning();
                    }
                }
                // The text animation and spotlights follow the reel tilt after animation_start
                // runs out, once per win.
                if (startwin && manager.Timer.CheckTimer("animation_start"))
                {
                    startwin = false;
                    StartGPlus();
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the reel frame, masks the five reel windows in the stencil buffer, draws clipped
        /// reel content, then unclipped overlays, win lines and dialog.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // The win text and its background are drawn outside the transformed image and are left
            // out while PostRender redraws into the target.
            if (!postRenderDraw && textAnimation.Visible)
            {
                // draw text animation bakcground
                textAnimation.DrawBk(spriteBatch);
            }

            if (PostRenderOnly && !postRenderDraw)
            {
                // While a reel animation runs, the machine is shown as the texture rendered in
                // PostRender, transformed by the active animation's matrix; this needs
                // activeReelAnimation to be set, which the Start methods do together with
                // PostRenderOnly.
                DoPostRender(spriteBatch, activeReelAnimation.Matrix, activeReelAnimation.Is3D);
            }
            else
            {
                SpriteBatchExtension.Begin(spriteBatch);

                try
                {
                    spriteBatch.Draw(textureReels, Vector2.Zero, Color);
                }
                finally
                {
                    spriteBatch.End();
                }

                // Mask pass: stencilMask writes 1 wherever a sprite is drawn, and
                // Color.Transparent keeps these rectangles invisible, so only the stencil marks
                // the five reel windows.
                SpriteBatchExtension.Begin(spriteBatch,
                    SpriteSortMode.Immediate,
                    BlendState.AlphaBlend,
                    null, stencilMask, null);

                try
                {
                    // Windows sit at x = 18 + 154 * i and are 148 wide, so reel 3 starts at 480.
                    // Heights 128, 256, 384, 256 and 128 with this y table give a diamond of
                    // windows whose centres lie between y 205 and 209.
                    int[] y = { 144, 81, 13, 81, 144 };
                    int[] height = { 128, 128 * 2, 128 * 3, 128 * 2, 128 };
                    int posX = 18;
                    for (int i = 0; i < 5; i++)
                    {
                        Rectangle dstrect = new Rectangle(posX, y[i], 148, height[i]);

                        spriteBatch.Draw(textureLight, dstrect, Color.Transparent);
                        posX += 154;
                    }
                }
                finally
                {
                    spriteBatch.End();
                }

                // stencilTexture passes only where the stencil equals 1, so reel symbols, symbol
                // animations, scatters and mystery reveals are clipped to the windows marked
                // above.
                SpriteBatchExtension.Begin(spriteBatch,
                    SpriteSortMode.Immediate,
                    BlendState.AlphaBlend,
                    null, stencilTexture, null);

                try
                {
                    foreach (SlotLine line in slotLines)
                        line.Draw(spriteBatch);

                    slotAnimations.Draw(spriteBatch, false);

                    foreach (SlotLine line in slotLines)
                        line.DrawScatter(spriteBatch);

                    mysteryRevealsAnimation.Draw(spriteBatch);
                }
                finally
                {
                    spriteBatch.End();
                }

                // These draws run in their own batches after the clipped batch has ended, so the
                // stencil test no longer limits them.
                foreach (SlotLine line in slotLines)
                    line.DrawOverlay(spriteBatch);

                // The cells flagged as overlay are drawn atop the reels, outside the reel windows'
                // clip.
                slotAnimationsOverlay.Draw(spriteBatch);

                towerSymbolAnimation.Draw(spriteBatch, true);

                statusText.Draw(spriteBatch);

                // Resets only the stencil buffer to 0, so the next mask pass starts with no window
                // marked.
                manager.GraphicsDevice.Clear(ClearOptions.Stencil, Color.Transparent, 1, 0);
                if (winLines.Visible) winLines.Draw(spriteBatch);
                if (dlgBox.Visible) dlgBox.Draw(spriteBatch);

            }
            if (!postRenderDraw && textAnimation.Visible)
            {
                // draw text animation
                textAnimation.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Redraws the machine into renderTarget with postRenderDraw set, so that call takes Draw's
        /// normal path; the finally clears the flag and switches back to the game's main render
        /// target even if drawing throws.
        /// </summary>
        public override void PostRender(SpriteBatch spriteBatch)
        {
            if (PostRenderOnly)
            {
                manager.GraphicsDevice.SetRenderTarget(renderTarget);
                manager.GraphicsDevice.Clear(Color.Transparent);

                postRenderDraw = true;

                try
                {
                    Draw(spriteBatch);
                }
                finally
                {
                    postRenderDraw = false;
                    manager.GraphicsDevice.SetRenderTarget(((SlotMachineGame)manager.Game)._renderTarget); // set rendertarget back to the slotmachine game
                }
            }
        }

        /// <summary>
        /// Draws renderTarget through basicEffect, using the animation matrix as its World
        /// transform and either an orthographic or a perspective camera.
        /// </summary>
        protected void DoPostRender(SpriteBatch spriteBatch, Matrix matrix, bool is3D)
        {
            var vp = manager.GraphicsDevice.Viewport;

            if (!is3D)
            {
                // draw reels in 2d

                vp = manager.GraphicsDevice.Viewport;

                Matrix half_pixel_offset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
                // Orthographic projection with y running downward from the top of the viewport,
                // shifted half a pixel.
                Matrix projection = half_pixel_offset * Matrix.CreateOrthographicOffCenter(0, vp.Width, vp.Height, 0, -1000, 500);

                basicEffect.World = matrix;
                basicEffect.View = Matrix.Identity;
                basicEffect.Projection = projection;
                basicEffect.Texture = renderTarget;

                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, null, null, DepthStencilState.Default, RasterizerState.CullNone, basicEffect);

                // Origin (400, 240) puts that point of the texture at the world origin, so the
                // animation matrix transforms the image about it.
                spriteBatch.Draw(renderTarget, Vector2.Zero, null, Color, 0, new Vector2(400, 240), 1, SpriteEffects.None, 0);

                spriteBatch.End();
            }
            else
            {
                // draw reels in 3d

                vp = manager.GraphicsDevice.Viewport;

                Matrix half_pixel_offset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
                // Perspective camera: 45 degree field of view at the viewport's aspect ratio,
                // placed at z = 300 and looking at the origin.
                Matrix projection = half_pixel_offset * Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, vp.AspectRatio, 1.0f, 10000.0f);

                basicEffect.World = matrix;
                basicEffect.View = Matrix.CreateLookAt(new Vector3(0, 0, 300.0f),
                                                   Vector3.Zero, Vector3.Up);
                basicEffect.Projection = projection;
                basicEffect.Texture = renderTarget;

                vp.Unproject(new Vector3(0, 0, 1), projection, basicEffect.View, basicEffect.World);

                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, null, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, basicEffect);

                spriteBatch.Draw(renderTarget, Vector2.Zero, null, Color, 0, new Vector2(400, 241), 1, SpriteEffects.None, 0);

                spriteBatch.End();
            }
        }

        public override void FadeInTransition(TimeSpan time)
        {
            foreach (SlotLine line in slotLines)
                line.FadeInTransition(time);

            statusText.FadeInTransition(time);

            base.FadeInTransition(time);
        }

        public override void FadeOutTransition(TimeSpan time)
        {
            foreach (SlotLine line in slotLines)
                line.FadeOutTransition(time);

            statusText.FadeOutTransition(time);

            base.FadeOutTransition(time);
        }

        
        /// <summary>
        /// Places the five reels at x = 18 + 154 * i with the same y table as the mask rectangles
        /// in Draw, and subscribes each reel's OnStop.
        /// </summary>
        protected void InitLines()
        {
            int[] y = { 144, 81, 13, 81, 144 };
            int posX = 18;
            for (int i = 0; i < 5; i++)
            {
                SlotLine line = new SlotLine(manager, this, i);
                line.X = posX;
                line.Y = y[i];
                line.Visible = false;
                line.OnStop += new EventHandler(DoOnSlotStop);
                slotLines.Add(line);
                posX += 154;
            }
        }

        /// <summary>
        /// Acts only in Ready. Wins are computed from the new result before any reel moves, and
        /// Update recomputes them if mystery or wild-row substitutions change that result.
        /// </summary>
        public void Start()
        {
            if (slotState == SlotMachineState.Ready)
            {
                /* Update line stakes */
                payLines.Einsatz = Player.Logic.Einsatz;

                /* make sure the wulds tournade is finished */
                winLines.StopAnimation();

                StopSlotAnimation();

                if (!feature)
                    stopValues.CopyTo(oldStopValues);

                /* generate random number */
                stopValues.Generate(PARSheet, feature);

                /* calculate wins */
                payLines.Einsatz = Player.Logic.Einsatz;
                payLines.CalculateWinning(stopValues, false);
                payLines.ToSlotMap(ref animationMap);

                slotState = SlotMachineState.Starting;
                animationStarted = false;

                // Each feature spin uses up one free game before ActionUpdateFreispiele refreshes
                // the player's count.
                if(Feature)
                    FeatureCount -= 1;
                Player.ActionUpdateFreispiele();

                stopped = false;
            }
        }

        /// <summary>
        /// Send stop command to all running slots
        /// </summary>
        public void Stop()
        {
            // Ignored unless reels are spinning; each reel is asked to stop, and Update still
            // waits for all of them to report Stopped.
            if (slotState == SlotMachineState.Spinning)
            {
                foreach (SlotLine line in slotLines)
                {
                    line.Stop();
                }
                stopped = true;
            }
        }

        /// <summary>
        /// Start machine rotation
        /// </summary>
        protected void StartSlotsSpinning()
        {
            // Gives each spinning reel a growing stop delay. Base game, no scatter condition:
            // reels 0 to 4 get delays 0, 1, 2, 3, 4.
            int stopDelay = 0;
            SlotMatrix stops = this.stopValues;

            for (int i = 0; i < SlotLines.Count; ++i)
            {
                /* ignore reel 3 in feature */
                if (feature && i == 2)
                    continue;

                // During the feature reel 2 is skipped, and the continue also skips its delay
                // step, so reels 0, 1, 3 and 4 get 0, 1, 2, 3.
                slotLines[i].Spin(stopValues, stopDelay);

                if (i < slotLines.Count - 1)
                    ++stopDelay;

                // When stops.ScatterAt(1) holds, the reels after the middle one wait six extra
                // steps: delays 0, 1, 2, 9, 10. The i == 2 test never passes during the feature,
                // because reel 2 is skipped.
                if (stops.ScatterAt(1) && i == 2)
                    stopDelay += 6;
            }

            slotState = SlotMachineState.Spinning;

            PlaySoundReelRun();
        }

        /// <summary>
        /// With wins, queues their animations and loads them on a new thread so Update keeps
        /// running; without wins it marks loading done at once, and the Spinning state picks that
        /// up on the next frame.
        /// </summary>
        public void LoadSlotAnimations()
        {
            if (payLines.WinCount > 0)
            {
                winanimation = true;

                animationLoadingDone = false;
                animationLoading = true;

                aniPlayer.AddFromPayLines(payLines);

                System.Threading.Thread newThread =
                    new System.Threading.Thread(new System.Threading.ThreadStart(LoadWinAnimationThread));
                newThread.Start();
            }
            else
            {
                animationLoadingDone = true;
                animationLoading = false;
            }
        }

        protected void LoadWinAnimationThread()
        {
            aniPlayer.LoadAnimations();
            winLines.BeginLoading();

            // The win text is loaded only for a win type other than -1, the same test
            // StartWinAnimation uses before showing it.
            if (payLines.WinType != -1)
                textAnimation.BeginLoading();

            // Set last, so Update only sees "done" after every load call has returned; done is set
            // before loading is cleared, so Update never reads both false and loads again.
            animationLoadingDone = true;
            animationLoading = false;
        }

        /// <summary>
        /// Starts a symbol animation on every cell the win map marks, taking the type from the
        /// symbol the reel shows at that row, passing whether the cell's map value exceeds 1, and
        /// flagging the cell as animating on its reel.
        /// </summary>
        public void StartSlotAnimationByMap()
        {
            int[,] result = new int[5, 3];
            payLines.ToAnimationMap(ref result);
            bool winAlert = PayLines.WinAlert;

            for (int i = result.GetLowerBound(0); i <= result.GetUpperBound(0); ++i)
            {
                for (int j = result.GetLowerBound(1); j <= result.GetUpperBound(1); ++j)
                {
                    if (result[i, j] != 0)
                    {
                        SlotAnimationType type = AnimationHelper.WinPatternToType((SlotSymbol)slotLines[i].Symbol(j), false);

                        /* start symbol animation */
                        slotAnimations.Animate(i, j, type, false, result[i, j] > 1);

                        /* switch light off */
                        slotLines[i].SetAnimation(j, true);
                    }
                }
            }

            slotAnimations.Enabled = true;
        }

        /// <summary>
        /// Lights exactly the cells that belong to any win and darkens the rest.
        /// </summary>
        public void SwitchLightByMap()
        {
            int[,] result = new int[5, 3];
            payLines.ToAnimationMap(ref result);

            for (int i = result.GetLowerBound(0); i <= result.GetUpperBound(0); ++i)
            {
                for (int j = result.GetLowerBound(1); j <= result.GetUpperBound(1); ++j)
                {
                    slotLines[i].SwitchLight(j, result[i, j] == 0 ? false : true);
                }
            }
        }

        /// <summary>
        /// Same as SwitchLightByMap, limited to the cells of one pay line.
        /// </summary>
        public void SwitchLightByLine(PayLine line)
        {
            int[,] result = new int[5, 3];
            line.ToAnimationMap(ref result, true);

            for (int i = result.GetLowerBound(0); i <= result.GetUpperBound(0); ++i)
            {
                for (int j = result.GetLowerBound(1); j <= result.GetUpperBound(1); ++j)
                {
                    slotLines[i].SwitchLight(j, result[i, j] == 0 ? false : true);
                }
            }
        }

        public void StopWinLineAnimation()
        {
            winLines.StopAnimation();
        }

        /// <summary>
        /// Shows wins without the Finished-state wait or the win-alert handling; with no win it
        /// ends the spin at once.
        /// </summary>
        public void StartWinning()
        {
            if (payLines.WinCount != 0)
            {
                DoWin();
                StartSlotAnimationByMap();
                slotState = SlotMachineState.Animation;
            }
            else
            {
                DoOnWinLinesAnimationFinished(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tears down the last spin's win presentation: clears cell animation and lights, unloads
        /// animations, win lines, text and the winanimation content created in the constructor,
        /// fades the spotlights and forces a collection. Because it clears winanimation, a second
        /// call does nothing.
        /// </summary>
        public void StopSlotAnimation()
        {
            if (winanimation)
            {
                foreach (SlotLine line in slotLines)
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        line.SetAnimation(i, false);
                        line.SwitchLight(i, true); /* can switch light of because this is only visible while wins */
                    }
                }

                slotAnimations.Enabled = false;
                slotAnimations.Reset();
                aniPlayer.UnloadAnimations();
                winLines.UnLoadContent();
                textAnimation.UnLoadContent();

                manager.ContentByName("winanimation").Unload();

                if (Spotlights.Enabled)
                {
                    Spotlights.FadeOutTransition(TimeSpan.FromMilliseconds(200));
                }

                GC.Collect();
                GC.WaitForPendingFinalizers();
                winanimation = false;
            }
        }

        public void SwitchLight(bool value)
        {
            foreach (SlotLine line in slotLines)
            {
                for (int i = 0; i < 3; ++i)
                    line.SwitchLight(i, value);
            }
        }

        public void StopWinAnimation()
        {
            StopSlotAnimation();
            winLines.StopAnimation();
        }

        /// <summary>
        /// Reel music plays only outside the feature, so feature spins run without it.
        /// </summary>
        protected void PlaySoundReelRun()
        {
            if(!Feature)
            {
                reelrunAsset = "reelrun";
                manager.SoundManager.PlayMusic(reelrunAsset);
            }
        }

        internal void StopReelRunSound()
        {
            if (reelrunAsset != "")
                manager.SoundManager.StopMusic(reelrunAsset);
        }

        /// <summary>
        /// A win type of -1 shows neither the reel tilt nor the win text; otherwise the reels tilt
        /// forward and StartGPlus follows after animation_start.
        /// </summary>
        protected void StartWinAnimation()
        {
            if (payLines.WinType == -1)
                return;

            StartReelWinAnimation(1);

            manager.Timer.StartTimer("animation_start");
            startwin = true;
        }

        /// <summary>
        /// Shows the win text for the current win type and fades the spotlights in over 200 ms.
        /// </summary>
        protected void StartGPlus()
        {
            textAnimation.Start((WinTextType)payLines.WinType);

            Spotlights.Enabled = true;
            Spotlights.FadeInTransition(TimeSpan.FromMilliseconds(200));
        }

        /* Events */
        protected void DoOnWinLineAnimation(object sender, WinLineEventArgs args)
        {
            DoLineWin(args);
        }

        /// <summary>
        /// Ends a spin: tells the owner, returns to Ready, and if the reels are still shown tilted
        /// plays the reel win animation backward, whose finished handler then turns PostRenderOnly
        /// off.
        /// </summary>
        protected void DoOnWinLinesAnimationFinished(object sender, EventArgs args)
        {
            if (OnFinished != null)
                OnFinished(this, EventArgs.Empty);

            slotState = SlotMachineState.Ready;

            if (PostRenderOnly)
            {
                StartReelWinAnimation(-1);
                textAnimation.Stop();
            }
        }

        /// <summary>
        /// The machine returns to Ready once the win lines begin looping, so a new spin can start
        /// while lines still cycle; Start stops them first.
        /// </summary>
        protected void DoOnWinLinesAnimationLoopStart(object sender, EventArgs args)
        {
            if (AfterWin != null)
                AfterWin(this, EventArgs.Empty);

            slotState = SlotMachineState.Ready;
        }

        protected void DoWin()
        {
            if (OnWin != null)
                OnWin(this, EventArgs.Empty);
        }

        protected void DoOnStartWinning()
        {
            if (OnStartWinning != null)
                OnStartWinning(this, EventArgs.Empty);
        }

        protected void DoOnSlotStop(object sender, EventArgs args)
        {
        }


        public event EventHandler<WinLineEventArgs> OnLineWin;

        public event EventHandler OnFinished;

        public event EventHandler OnWin;

        public event EventHandler OnStartWinning;

        public event EventHandler AfterWin;

        public event EventHandler OnWinAlert;

        public event EventHandler AfterReelAnimationFeatureEnd;

        public event EventHandler AfterReelAnimationFeatureStart;

        public event EventHandler OnReelAnimationFeatureEndRotateSwitch;


        protected void DoLineWin(WinLineEventArgs args)
        {
            if (OnLineWin != null)
                OnLineWin(this, args);
        }

        protected void DoWinAlert()
        {
            if (OnWinAlert != null)
                OnWinAlert(this, EventArgs.Empty);
        }

        /// <summary>
        /// Direction 1 plays forward and keeps the transformed view after it finishes; -1 plays
        /// backward and ends post-render drawing in aniReelWin_OnFinished.
        /// </summary>
        internal void StartReelWinAnimation(int dir)
        {
            aniReelWin.Direction = dir;
            aniReelWin.Start(dir);
            activeReelAnimation = aniReelWin;
            PostRenderOnly = true;
        }

        private void aniReelWin_OnFinished(object sender, EventArgs e)
        {
            if (aniReelWin.Direction != 1)
            {
                PostRenderOnly = false;
                if (activeReelAnimation == sender)
                    activeReelAnimation = null;
            }
        }

        public void StartReelFeatureStart(int dir)
        {
            aniReelFeatureStart.Start(dir);
            activeReelAnimation = aniReelFeatureStart;
            PostRenderOnly = true;
        }

        /// <summary>
        /// Shared by both feature rotations. For the start rotation it resets every reel and puts
        /// the three tower symbols on reel 2; for the end rotation it hides the dialog, restores
        /// all reels to the saved base-game result and plays the rotate sound.
        /// </summary>
        private void aniReelFeatureStart_OnRotateSwitch(object sender, EventArgs e)
        {
            if (sender == aniReelFeatureStart)
            {
                foreach (var line in slotLines)
                    line.Initialize();

                slotLines[2].SwitchSymbol(0, SlotSymbol.Tower1);
                slotLines[2].SwitchSymbol(1, SlotSymbol.Tower2);
                slotLines[2].SwitchSymbol(2, SlotSymbol.Tower3);
            }
            else
            {
                dlgBox.Hide(true);

                foreach (var line in slotLines)
                    line.Restore(oldStopValues);

                manager.SoundManager.PlaySound("reelsrotate");
            }
        }

        /// <summary>
        /// Post-render drawing ends and the owner is told only when the start rotation finishes
        /// with a direction other than 1.
        /// </summary>
        private void aniReelFeatureStart_OnFinished(object sender, EventArgs e)
        {
            if (aniReelFeatureStart.Direction != 1)
            {
                PostRenderOnly = false;
                if (activeReelAnimation == sender)
                    activeReelAnimation = null;

                if (AfterReelAnimationFeatureStart != null)
                    AfterReelAnimationFeatureStart(this, EventArgs.Empty);
            }

        }




        public void StartReelFeatureEnd()
        {
            aniReelFeatureEnd.Start();
            activeReelAnimation = aniReelFeatureEnd;
            PostRenderOnly = true;
        }

        /// <summary>
        /// Unlike the other finished handlers, this one ends post-render drawing without checking a
        /// direction.
        /// </summary>
        private void aniReelFeatureEnd_OnFinished(object sender, EventArgs e)
        {
            PostRenderOnly = false;
            if (activeReelAnimation == sender)
                activeReelAnimation = null;

            if (AfterReelAnimationFeatureEnd != null)
                AfterReelAnimationFeatureEnd(this, EventArgs.Empty);
        }

        private void aniReelFeatureEnd_OnRotate(object sender, EventArgs e)
        {
        }

        private void aniReelFeatureEnd_OnRotateSwitch(object sender, EventArgs e)
        {
            if (OnReelAnimationFeatureEndRotateSwitch != null)
                OnReelAnimationFeatureEndRotateSwitch(this, EventArgs.Empty);
        }

        /// <summary>
        /// Mask state: every drawn pixel passes and writes 1. Texture state: pixels pass only where
        /// the stencil already holds 1 and leave it unchanged.
        /// </summary>
        protected void InitRenderStateObjects()
        {
            stencilMask = new DepthStencilState();
            stencilMask.StencilEnable = true;
            stencilMask.StencilFunction = CompareFunction.Always;
            stencilMask.StencilPass = StencilOperation.Replace;
            stencilMask.ReferenceStencil = 1;

            stencilTexture = new DepthStencilState();
            stencilTexture.StencilEnable = true;
            stencilTexture.StencilPass = StencilOperation.Keep;
            stencilTexture.StencilFunction = CompareFunction.Equal;
            stencilTexture.ReferenceStencil = 1;
        }

        /// <summary>
        /// Skips states that are null or already disposed, and leaves both fields null either way.
        /// </summary>
        protected void ReleaseRenderStateObjects()
        {
            if (stencilMask != null && !stencilMask.IsDisposed)
                stencilMask.Dispose();
            stencilMask = null;

            if (stencilTexture != null && !stencilTexture.IsDisposed)
                stencilTexture.Dispose();
            stencilTexture = null;
        }

        public void UpdateStatus_GoodLuck()
        {
            this.statusText.Text = MultiLanguageSupport.GetLocalizedString("status_luck");
            // The second line shows the feature label during the feature and the ways-to-win label
            // otherwise.
            this.statusText.Text2 = (this.Feature)? "Bonus Feature" : "25 WAYS TO WIN";
        }

        public void UpdateStatus_GameOver()
        {
            this.statusText.Text = MultiLanguageSupport.GetLocalizedString("status_gameover");
            this.statusText.Text2 = (this.Feature) ? "Bonus Feature" : "25 WAYS TO WIN";
        }

        /// <summary>
        /// A zero or negative win leaves the text as it was; the localized format receives the line
        /// first, then the win.
        /// </summary>
        public void UpdateStatus_Win(int line, int win)
        {
            if(win > 0)
            {
                statusText.Text = string.Format(MultiLanguageSupport.GetLocalizedString("status_win"),
                line.ToString(),
                win.ToString());
            }
        }

        public void UpdateStatus_WinTotal(int total)
        {
            // A zero or negative total leaves the second line unchanged.
            if (total > 0)
            {
                statusText.Text2 = string.Format(MultiLanguageSupport.GetLocalizedString("status_wintotal"),
                    total.ToString());
            }
        }

        public void UpdateStatus_Gamble()
        {
            statusText.Text = MultiLanguageSupport.GetLocalizedString("status_gamble");
        }

        public void UpdateStatus_Bonus()
        {
            statusText.Text = MultiLanguageSupport.GetLocalizedString("status_bonus");
        }

        public void UpdateStatus_Clear()
        {
            statusText.Text = "";
            statusText.Text2 = "";
        }
    }
}
