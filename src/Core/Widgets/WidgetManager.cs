using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.Info;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Logic;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Timer;

namespace VALLALIN.Core.Widgets
{
    /// <summary>
    /// Game component that owns the widgets. Widgets are drawn in the order they were added, so
    /// a later one draws above the earlier ones; input goes to every visible widget that has the
    /// focus (the focused widget and its descendants). Widgets with ThreadedLoading unset load
    /// their content at once; the others, and the sounds, load on a loading thread, which then
    /// raises OnLoadingThread; OnLoadingComplete follows on the game thread. Until then only the
    /// widgets loaded at once take part in the game.
    /// </summary>
    public class WidgetManager : DrawableGameComponent, IWidgetManager
    {
        private List<IWidget> widgets = new List<IWidget>();
        private Dictionary<string, ContentManager> contents = new Dictionary<string, ContentManager>();

        private VALLALIN.Core.Sound.SoundManager soundManager = new VALLALIN.Core.Sound.SoundManager();
        private TimerController timer = new TimerController();
        private BlinkState blinkState = new BlinkState();

        private SpriteBatch spriteBatch;
        private IWidget focusedWidget;

        private bool initialized;
        private volatile bool loadingDone;
        private bool loadingComplete;
        private volatile bool inGameLoading;

        public static IWidgetManager CreateInstance(Game game, string contentRoot)
        {
            return new WidgetManager(game, contentRoot);
        }

        protected WidgetManager(Game game, string contentRoot) : base(game)
        {
            CreateContent("default", contentRoot);
        }

        #region IWidgetManager
        public ISoundManager SoundManager
        {
            get { return soundManager; }
        }

        public ITimerController Timer
        {
            get { return timer; }
        }

        public Rectangle ScreenRect
        {
            get { return SpriteBatchExtension.ScreenRect; }
        }

        public IWidget FocusedWidget
        {
            get { return focusedWidget; }
        }

        public IBlinkState BlinkState
        {
            get { return blinkState; }
        }

        /// <summary>
        /// No purchase of the game is known here, so it always counts as a trial.
        /// </summary>
        public bool IsTrial
        {
            get { return true; }
        }

        public bool TrailLimitFlag { get; set; }

        public bool IsLowMemoryDevice
        {
            get { return PhoneInfo.IsLowMemoryDevice; }
        }

        public bool InGameLoading
        {
            get { return inGameLoading; }
            set { inGameLoading = value; }
        }

        public bool IgnoreLowMemory { get; set; }

        public event EventHandler OnLoadingThread;
        public event EventHandler OnLoadingComplete;
        public event EventHandler OnExitGame;

        public void AddWidget(IWidget widget)
        {
            lock (widgets)
            {
                if (widgets.Contains(widget))
                    return;
                widgets.Add(widget);
            }
            widget.AddedToManager();

            // A widget that comes after the loading phase is set up at once.
            if (initialized)
                widget.Initialize();
            if (loadingComplete)
                widget.LoadContent(ContentByName(widget.ContentName));
        }

        public void RemoveWidget(IWidget widget)
        {
            bool removed;
            lock (widgets)
                removed = widgets.Remove(widget);

            if (removed)
            {
                widget.RemovedFromManager();
                if (focusedWidget == widget)
                    focusedWidget = null;
            }
        }

        public void FocusWidget(IWidget widget)
        {
            if (focusedWidget == widget)
                return;

            if (focusedWidget != null)
                focusedWidget.KillFocus();
            focusedWidget = widget;
            if (focusedWidget != null)
                focusedWidget.SetFocus();
        }

        public ContentManager ContentByName(string name)
        {
            lock (contents)
                return contents[name];
        }

        public void CreateContent(string name, string root)
        {
            lock (contents)
            {
                if (!contents.ContainsKey(name))
                    contents.Add(name, new ContentManager(Game.Services, root));
            }
        }

        public void ExitGame()
        {
            if (OnExitGame != null)
                OnExitGame(this, EventArgs.Empty);
            Game.Exit();
        }
        #endregion

        #region Game component
        /// <summary>
        /// The sound and music settings saved with the account reach the sound manager here.
        /// </summary>
        public override void Initialize()
        {
            soundManager.SoundOn = GameSettings.SoundOn;
            soundManager.MusicOn = GameSettings.MusicOn;

            foreach (IWidget widget in Snapshot())
                widget.Initialize();
            initialized = true;

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            foreach (IWidget widget in Snapshot())
            {
                if (!widget.ThreadedLoading)
                    widget.LoadContent(ContentByName(widget.ContentName));
            }

            Thread thread = new Thread(LoadingThread);
            thread.IsBackground = true;
            thread.Start();
        }

        private void LoadingThread()
        {
            foreach (IWidget widget in Snapshot())
            {
                if (widget.ThreadedLoading)
                    widget.LoadContent(ContentByName(widget.ContentName));
            }

            ContentManager content = ContentByName("default");
            soundManager.LoadCoreContent(content, true);
            soundManager.LoadContent(content, false);

            if (OnLoadingThread != null)
                OnLoadingThread(this, EventArgs.Empty);

            loadingDone = true;
        }

        public override void Update(GameTime gameTime)
        {
            timer.Update(gameTime);
            blinkState.Update(gameTime);

            if (loadingDone && !loadingComplete)
            {
                loadingComplete = true;
                if (OnLoadingComplete != null)
                    OnLoadingComplete(this, EventArgs.Empty);
            }

            HandleInput();

            foreach (IWidget widget in Snapshot())
            {
                if ((widget.NeedUpdate || widget.ExitFlag) && IsReady(widget))
                    widget.Update(gameTime);
            }

            soundManager.UpdateSoundObjects(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// PostRender runs for every widget before anything is drawn, because it switches render
        /// targets, which discards what the game's target held; the target is cleared after it.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            List<IWidget> visible = Snapshot().FindAll(w => w.Visible && IsReady(w));

            foreach (IWidget widget in visible)
                widget.PostRender(spriteBatch);

            GraphicsDevice.Clear(Color.Transparent);

            foreach (IWidget widget in visible)
                widget.Draw(spriteBatch);

            base.Draw(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (contents)
                {
                    foreach (ContentManager content in contents.Values)
                        content.Unload();
                }
                if (spriteBatch != null)
                    spriteBatch.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void HandleInput()
        {
            TouchCollection touchState = TouchPanel.GetState();
            List<GestureSample> gestures = new List<GestureSample>();
            while (TouchPanel.IsGestureAvailable)
                gestures.Add(TouchPanel.ReadGesture());

            // The widgets that have the focus when the input is read get it, even if one of them
            // moves the focus meanwhile.
            List<IWidget> focused = Snapshot().FindAll(w => w.Visible && w.HasFocus && IsReady(w));
            foreach (IWidget widget in focused)
                widget.HandleInput(touchState, gestures);
        }

        private bool IsReady(IWidget widget)
        {
            return loadingComplete || !widget.ThreadedLoading;
        }

        private List<IWidget> Snapshot()
        {
            lock (widgets)
                return new List<IWidget>(widgets);
        }
    }
}
