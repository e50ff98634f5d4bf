/*
 * Base class for widgets that handles timed fade-in and fade-out, exit and removal from the
 * manager, and gated content loading. FadeInTransition, FadeOutTransition and ExitWidget only set
 * state; each Update then advances transitionPosition through UpdateTransition. When a fade or
 * exit completes, Update sets the final state, calls the protected hooks, raises the events, and
 * removes and unloads the widget when asked. transitionPosition is also the fade amount that
 * FadeColor turns into the tint subclasses draw with, and Visible is read from the same state
 * field.
 */
using System;
using System.Collections.Generic;

using System.Timers;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.Interfaces;

namespace VALLALIN.Core.Widgets
{
    public abstract class Widget : IWidget
    {
        protected IWidgetManager manager;

        /// <summary>
        /// Starts Active, so a widget is Visible as soon as it is created.
        /// </summary>
        private WidgetState state = WidgetState.Active;

        /// <summary>
        /// Fade progress from 0 (invisible) to 1 (fully shown); it starts at 1 so a new widget
        /// draws at full strength.
        /// </summary>
        protected float transitionPosition = 1;
        /// <summary>
        /// +1 while fading in, -1 while fading out, and 0 before any timed fade.
        /// </summary>
        private int transitionDirection = 0;
        private TimeSpan transitionTime = TimeSpan.Zero;
        /// <summary>
        /// Set while a timed fade runs; Update advances the fade only while it is true.
        /// </summary>
        private bool transitionFlag = false;
        private bool exitFlag = false;
        /// <summary>
        /// Whether a pending exit waits for a fade-out to finish (true) or completes on the next
        /// Update (false).
        /// </summary>
        private bool exitFade = false;
        private bool removeOnExit = true;
        private string contentName = "default";

        private IWidget parent = null;
        /// <summary>
        /// Nesting counter of manual loads in progress; the public ManualLoading field decides
        /// whether it is consulted.
        /// </summary>
        private int manualLoading = 0;
        public bool ManualLoading = false;
        /// <summary>
        /// Always true for widgets without manual loading. For widgets with it, true only between
        /// BeginManualLoading and EndManualLoading, as ManualLoadContent arranges.
        /// </summary>
        protected bool CanLoadContent
        {
            get
            {
                return !this.ManualLoading || (this.ManualLoading && this.manualLoading > 0);
            }
        }
        public bool ThreadedLoading { get; set; }

        #region Properties
        public WidgetState State
        {
            get
            {
                return this.state;
            }
        }

        /// <summary>
        /// Same test as Visible: only a Hidden widget reports that it needs no update.
        /// </summary>
        public bool NeedUpdate
        {
            get
            {
                return this.state != WidgetState.Hidden;
            }
        }

        public bool ExitFlag
        {
            get
            {
                return this.exitFlag;
            }
        }

        public IWidget Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }
        #endregion

        /// <summary>
        /// All four channels equal transitionPosition, so at 0.5 the tint is (0.5, 0.5, 0.5, 0.5).
        /// Under SpriteBatch's default premultiplied alpha blending this fades a sprite evenly
        /// toward transparent.
        /// </summary>
        protected virtual Color FadeColor
        {
            get
            {
                return new Color(transitionPosition, transitionPosition, transitionPosition, transitionPosition);
            }
        }

        public Widget(IWidgetManager widgetManager, IWidget parent)
        {
            this.manager = widgetManager;
            this.parent = parent;
            this.ThreadedLoading = true;
        }

        public virtual void Initialize()
        {
        }

        public virtual void UnLoadContent()
        {
        }

        public virtual void AddedToManager()
        {

        }

        public virtual void RemovedFromManager()
        {

        }

        #region Transitions
        /// <summary>
        /// DoInitWidget runs first in both cases. A zero or negative time shows the widget at once
        /// and raises AfterInTransition immediately; a positive time starts from fully transparent
        /// and leaves Update to finish the fade. A timed fade-in also cancels a pending exit and
        /// its removal.
        /// </summary>
        public virtual void FadeInTransition(TimeSpan time)
        {
            DoInitWidget();
            if (time <= TimeSpan.Zero)
            {
                this.Visible = true;
                this.DoAfterInTransition();
            }
            else
            {
                this.transitionPosition = 0;
                this.transitionDirection = 1;
                this.transitionTime = time;
                this.state = WidgetState.TransitionOn;
                this.transitionFlag = true;
                this.exitFlag = false;
                this.removeOnExit = false;
            }
        }

        public virtual void FadeOutTransition(TimeSpan time)
        {
            // A widget that is already Hidden is left alone, so neither a fade nor
            // AfterOutTransition happens for it.
            if (this.Visible)
            {
                if (time <= TimeSpan.Zero)
                {
                    this.Visible = false;
                    this.DoAfterOutTransition();
                }
                else
                {
                    this.transitionPosition = 1;
                    this.transitionDirection = -1;
                    this.transitionTime = time;
                    this.state = WidgetState.TransitionOff;
                    this.transitionFlag = true;
                }
            }
        }

        public event EventHandler AfterOutTransition;
        public event EventHandler AfterInTransition;

        protected virtual void DoAfterOutTransition()
        {
            if (this.AfterOutTransition != null)
                this.AfterOutTransition(this, EventArgs.Empty);
        }

        protected virtual void DoAfterInTransition()
        {
            if (this.AfterInTransition != null)
                this.AfterInTransition(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only sets flags. The exit sequence itself (DoDoneWidget, OnExitWidget, then removal and
        /// unloading if remove is true) runs from Update, either after the fade-out completes or on
        /// the next Update.
        /// </summary>
        public void ExitWidget(bool fadeOut, bool remove, TimeSpan fadeTime)
        {
            this.exitFlag = true;
            this.removeOnExit = remove;
            // A hidden widget or a zero fade time starts no timed fade-out, so such an exit is
            // carried out as one without a fade.
            this.exitFade = fadeOut && this.Visible && fadeTime > TimeSpan.Zero;
            if (this.exitFade)
            {
                this.FadeOutTransition(fadeTime);
            }
        }

        public event EventHandler OnExitWidget;

        protected virtual void DoExitWidget()
        {
            if (this.OnExitWidget != null)
                this.OnExitWidget(this, EventArgs.Empty);
        }

        protected virtual void DoEnterWidget()
        {
        }

        protected virtual void DoInitWidget()
        {
        }

        protected virtual void DoDoneWidget()
        {
        }

        
        protected virtual void DoFocusLost()
        {
            
        }

        protected virtual void DoSetFocus()
        {
        }


        #endregion

        public virtual void Update(GameTime gameTime)
        {
            // UpdateTransition returns false on the update where the fade reaches its end. While a
            // fade is still running, the exit branch below is also skipped for an exit that waits
            // on that fade.
            if (this.transitionFlag && this.UpdateTransition(gameTime, this.transitionTime, this.transitionDirection) == false)
            {
                if (this.transitionDirection < 0)
                {
                    this.state = WidgetState.Hidden;
                    // The flag is cleared before the handlers run, so a handler that starts a
                    // new fade-in keeps its flag.
                    this.transitionFlag = false;
                    this.DoAfterOutTransition();
                    if (this.exitFlag == true)
                    {
                        this.exitFlag = false;
                        this.DoDoneWidget();
                        this.DoExitWidget();
                        // The hooks and events run before RemoveWidget and UnLoadContent are
                        // called, so handlers still see a loaded widget.
                        if (this.removeOnExit == true)
                        {
                            this.manager.RemoveWidget(this);
                            this.UnLoadContent();
                        }
                    }
                }
                else if (this.transitionDirection > 0)
                {
                    // On fade-in completion the widget becomes Active, then DoEnterWidget and
                    // AfterInTransition run in that order.
                    this.state = WidgetState.Active;
                    this.transitionFlag = false;
                    this.DoEnterWidget();
                    this.DoAfterInTransition();
                }
            }
            else if (this.exitFlag && !this.exitFade)
            {
                // Exit without a fade runs the same sequence as after a fade-out, raising
                // AfterOutTransition although nothing faded. The state is not changed, so the
                // widget stays Visible unless a handler hides it.
                this.exitFlag = false;
                this.DoAfterOutTransition();
                this.DoDoneWidget();
                this.DoExitWidget();
                if (this.removeOnExit == true)
                {
                    this.manager.RemoveWidget(this);
                    this.UnLoadContent();
                }
            }
        }

        /// <summary>
        /// Each call moves transitionPosition by the share of the fade time that elapsed this
        /// frame. With a 500 ms fade and a 16.7 ms frame the step is about 0.033, so the fade takes
        /// about 30 updates, while a zero time jumps by the full 1 at once. Returns false once the
        /// position reaches or passes the end for the given direction, and true while the fade is
        /// still under way.
        /// </summary>
        protected bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float amount;
            if (time == TimeSpan.Zero)
            {
                amount = 1;
            }
            else
            {
                amount = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            }
            transitionPosition += amount * direction;
            if ((direction < 0 && transitionPosition <= 0) || (direction > 0 && transitionPosition >= 1))
            {
                // Bounds the overshoot of the last step to 0..1.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }

        public virtual void PostRender(SpriteBatch spriteBatch)
        {

        }

        public virtual void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
        }

        /// <summary>
        /// Calls nest: each Begin needs a matching End before CanLoadContent turns false again.
        /// </summary>
        public void BeginManualLoading()
        {
            this.manualLoading++;
        }

        public void EndManualLoading()
        {
            // The counter never drops below zero, so extra End calls are ignored.
            if (this.manualLoading > 0)
            {
                this.manualLoading--;
            }
        }

        /// <summary>
        /// Opens the manual-loading window only for the duration of this LoadContent call.
        /// </summary>
        public void ManualLoadContent(ContentManager content)
        {
            this.BeginManualLoading();
            this.LoadContent(content);
            this.EndManualLoading();
        }

        public virtual void LoadContent(ContentManager content)
        {
        }

        #region Parent/Child

        public void RegisterChild(IWidget child)
        {
        }

        public void UnregisterChild(IWidget child)
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// True for any position strictly between 0 and 1, whatever the state; a fade that has
        /// finished or not yet begun reads as false.
        /// </summary>
        public bool InTransition
        {
            get
            {
                return this.transitionPosition != 0 && this.transitionPosition != 1;
            }
        }

        public bool IsActive
        {
            get
            {
                return this.state == WidgetState.Active;
            }
        }

        public bool Visible
        {
            get
            {
                return this.state != WidgetState.Hidden;
            }
            // Sets the state and fade position directly, with no timed fade and no event;
            // transitionFlag is left as it is.
            set
            {
                if (value)
                {
                    this.state = WidgetState.Active;
                    this.transitionPosition = 1;
                }
                else
                {
                    this.state = WidgetState.Hidden;
                    this.transitionPosition = 0;
                }
            }
        }

        /// <summary>
        /// Walks up the parent chain: the widget counts as focused when the manager's focused
        /// widget is itself or any of its ancestors.
        /// </summary>
        public bool HasFocus
        {
            get
            {
                bool parentHasFocus = this.manager.FocusedWidget == this;
                if (this.parent != null)
                {
                    parentHasFocus = parentHasFocus || this.parent.HasFocus;
                }
                return parentHasFocus;
            }
        }

        public Color Color
        {
            get
            {
                return this.FadeColor;
            }
        }

        public string ContentName
        {
            get
            {
                return this.contentName;
            }
            set
            {
                this.contentName = value;
            }
        }

        /// <summary>
        /// A base widget has no position: the getter always returns zero and the setter ignores the
        /// value. CardsWidget overrides it.
        /// </summary>
        public virtual Vector2 Position
        {
            get
            {
                return Vector2.Zero;
            }
            set
            {

            }
        }

        /// <summary>
        /// Only calls the hook; the manager's FocusedWidget is not changed here.
        /// </summary>
        public void SetFocus()
        {
            this.DoSetFocus();
        }

        public void KillFocus()
        {
            this.DoFocusLost();
        }
        #endregion
    }
}
