/*
 * Builds a widget tree in which each node runs its own hook and then recurses into its children to
 * load, update, draw and handle input. Each node also has a visibility state (Active, Hidden,
 * TransitionOn, TransitionOff) that moves either by a linear fade or by a Widget2Transition
 * object. transitionPosition carries that progress into Color's alpha. UpdateTransition runs at
 * the start of every Update, and when a fade or transition ends it fixes Visible and calls the
 * matching after-hook.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.Interfaces;

namespace VALLALIN.Core.Widgets
{
    /// <summary>
    /// Second widget base. Subclasses fill the Do* hooks; the public members run them and then
    /// the children. A Widget2 registers itself with a Widget2 parent, which then loads, updates,
    /// draws and hands input to it; a Widget2 under a plain Widget (or none) is added to the
    /// manager by its owner. TopLeft is relative to the parent, Position is on the screen, and
    /// Scale multiplies with the parent's scale.
    /// </summary>
    public class Widget2 : IWidget
    {
        protected IWidgetManager manager;

        /// <summary>
        /// Runs from 0 (hidden) to 1 (fully shown) during fades and transitions.
        /// </summary>
        protected float transitionPosition = 1;

        /// <summary>
        /// fadeDirection is 1 while fading in, -1 while fading out and 0 otherwise. A non-null
        /// transition takes precedence over the fade in UpdateTransition.
        /// </summary>
        private Widget2State state = Widget2State.Active;
        private int fadeDirection = 0;
        private TimeSpan fadeTime = TimeSpan.Zero;
        private Widget2Transition transition;

        private IWidget parent;
        private List<Widget2> children = new List<Widget2>();

        private Vector2 topLeft = Vector2.Zero;
        private float scale = 1;

        /// <summary>
        /// The counter is per instance, so a child with ManualLoading set is still skipped when its
        /// parent loads through ManualLoadContent; it loads only through its own ManualLoadContent.
        /// </summary>
        private int manualLoading = 0;
        public bool ManualLoading = false;

        protected bool CanLoadContent
        {
            get { return !ManualLoading || manualLoading > 0; }
        }

        public Widget2(IWidgetManager manager, IWidget parent)
        {
            this.manager = manager;
            this.parent = parent;
            ThreadedLoading = true;
            ContentName = "default";

            // Registration happens in the base constructor, before the subclass constructor body
            // runs. Children are kept in creation order, which is also their draw order.
            if (parent != null)
                parent.RegisterChild(this);
        }

        #region Properties
        public bool ThreadedLoading { get; set; }

        public string ContentName { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Setting Parent does not unregister the widget from the old parent or register it with
        /// the new one.
        /// </summary>
        public IWidget Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public Widget2Transition Transition
        {
            get { return transition; }
        }

        public bool Visible
        {
            get { return state != Widget2State.Hidden; }
            // Cancels any running fade or transition and snaps transitionPosition to the end
            // value. UpdateTransition relies on this to finish a transition exactly once.
            set
            {
                fadeDirection = 0;
                transition = null;
                state = value ? Widget2State.Active : Widget2State.Hidden;
                transitionPosition = value ? 1 : 0;
            }
        }

        public bool InTransition
        {
            get { return state == Widget2State.TransitionOn || state == Widget2State.TransitionOff; }
        }

        public bool IsActive
        {
            get { return state == Widget2State.Active; }
        }

        public bool NeedUpdate
        {
            get { return state != Widget2State.Hidden; }
        }

        public bool ExitFlag
        {
            get { return false; }
        }

        public bool HasFocus
        {
            // Focus is inherited: a widget has focus when any ancestor has it.
            get { return manager.FocusedWidget == this || (parent != null && parent.HasFocus); }
        }

        /// <summary>
        /// The widget's own fade times the alpha of its parent, so children fade with it.
        /// </summary>
        public Color Color
        {
            get
            {
                // Alpha compounds down the tree. A widget at 0.5 under a parent whose Color.A is
                // 128 gets about 0.25. Color.White * alpha scales every channel, not just alpha.
                float alpha = transitionPosition;
                if (parent != null)
                    alpha *= parent.Color.A / 255f;
                return Color.White * alpha;
            }
        }

        public Vector2 TopLeft
        {
            get { return topLeft; }
            set { topLeft = value; }
        }

        /// <summary>
        /// A widget scaled by its own Scale shrinks toward its centre.
        /// </summary>
        public Vector2 Position
        {
            // The centring offset uses only the widget's own scale, then is scaled by the
            // parent's. For example, Width 100, own scale 0.5, topLeft.X 10 and a parent at 0 with
            // scale 1 give X = 10 + 100 * 0.5 / 2 = 35.
            get { return ParentPosition + (topLeft + new Vector2(Width, Height) * (1 - scale) / 2) * ParentScale; }
            // Inverts the getter. A zero parent scale is treated as 1 so that the division cannot
            // be by zero.
            set { topLeft = (value - ParentPosition) / (ParentScale != 0 ? ParentScale : 1) - new Vector2(Width, Height) * (1 - scale) / 2; }
        }

        public float Scale
        {
            // The getter returns the effective scale and the setter stores only the widget's own
            // scale. Under a parent at 0.5, Scale reads 0.5, and writing that value back makes it
            // read 0.25.
            get { return scale * ParentScale; }
            set { scale = value; }
        }

        private Vector2 ParentPosition
        {
            get { return parent != null ? parent.Position : Vector2.Zero; }
        }

        private float ParentScale
        {
            get
            {
                // A parent that is not a Widget2 adds no scaling (1), though ParentPosition still
                // uses its Position.
                Widget2 widget = parent as Widget2;
                return widget != null ? widget.Scale : 1;
            }
        }
        #endregion

        #region Content
        public void LoadContent(ContentManager content)
        {
            if (!CanLoadContent)
                return;

            // Own content loads first and AfterLoadContent runs last, so that hook can rely on the
            // children's content, such as their Width and Height set in their own DoLoadContent.
            DoLoadContent(content);
            foreach (Widget2 child in children)
                child.LoadContent(content);
            AfterLoadContent();
        }

        public void ManualLoadContent(ContentManager content)
        {
            manualLoading++;
            // The finally block lowers the counter even if loading throws, so later automatic
            // loads stay blocked as intended.
            try
            {
                LoadContent(content);
            }
            finally
            {
                manualLoading--;
            }
        }

        /// <summary>
        /// The base method only recurses. Subclasses release their own content and then call base,
        /// as TextButton does.
        /// </summary>
        public virtual void UnLoadContent()
        {
            foreach (Widget2 child in children)
                child.UnLoadContent();
        }

        protected virtual void DoLoadContent(ContentManager content)
        {
        }

        protected virtual void AfterLoadContent()
        {
        }
        #endregion

        #region Frame
        public virtual void Initialize()
        {
            // Iterates over a snapshot, so a child that creates or unregisters widgets during the
            // call does not break the enumeration; changing a List while it is enumerated throws.
            foreach (Widget2 child in children.ToArray())
                child.Initialize();
        }

        public void Update(GameTime gameTime)
        {
            // The transition is advanced before DoUpdate, so DoUpdate and this frame's Draw see
            // the current transitionPosition.
            UpdateTransition(gameTime);

            DoUpdate(gameTime);

            foreach (Widget2 child in children.ToArray())
            {
                // Hidden children are skipped, but children that are fading or transitioning still
                // update.
                if (child.NeedUpdate)
                    child.Update(gameTime);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Draw does not check its own visibility; the parent or the owner does that before
            // calling it.
            DoDraw(spriteBatch, Color);

            foreach (Widget2 child in children.ToArray())
            {
                if (child.Visible)
                    child.Draw(spriteBatch);
            }
        }

        public void PostRender(SpriteBatch spriteBatch)
        {
            foreach (Widget2 child in children.ToArray())
            {
                if (child.Visible)
                    child.PostRender(spriteBatch);
            }
        }

        public virtual void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            DoHandleInput(touchState, gestures);

            foreach (Widget2 child in children.ToArray())
            {
                // Visible is true during both in and out transitions, so a fading widget still
                // receives input.
                if (child.Visible)
                    child.HandleInput(touchState, gestures);
            }
        }

        protected virtual void DoUpdate(GameTime gameTime)
        {
        }

        protected virtual void DoDraw(SpriteBatch spriteBatch, Color color)
        {
        }

        protected virtual void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
        }
        #endregion

        #region Transitions
        public void FadeInTransition(TimeSpan time)
        {
            // DoInitWidget runs before every fade-in, even an instant one.
            DoInitWidget();
            transition = null;
            if (time <= TimeSpan.Zero)
            {
                Visible = true;
                DoAfterInTransition();
            }
            else
            {
                // Always starts from 0, so a widget that is already visible blinks out and fades
                // in again.
                transitionPosition = 0;
                fadeDirection = 1;
                fadeTime = time;
                state = Widget2State.TransitionOn;
            }
        }

        /// <summary>
        /// A hidden widget ignores a fade-out.
        /// </summary>
        public void FadeOutTransition(TimeSpan time)
        {
            if (!Visible)
                return;

            transition = null;
            if (time <= TimeSpan.Zero)
            {
                Visible = false;
                DoAfterOutTransition();
            }
            else
            {
                // Starts from the current transitionPosition. A widget halfway faded in, at 0.5,
                // reaches 0 in half of fadeTime.
                fadeDirection = -1;
                fadeTime = time;
                state = Widget2State.TransitionOff;
            }
        }

        /// <summary>
        /// Shows the widget through a transition object; the caller sets its widget, time and
        /// direction.
        /// </summary>
        public void ExecuteInTransition(Widget2Transition transition)
        {
            DoInitWidget();
            fadeDirection = 0;
            this.transition = transition;
            state = Widget2State.TransitionOn;
            transition.Start();
            // Copies the start value at once, so the first frame is drawn at the transition's
            // start, 0 for direction 1 and 1 for direction -1.
            transitionPosition = transition.TransitionPosition;
        }

        public void ExecuteOutTransition(Widget2Transition transition)
        {
            if (!Visible)
                return;

            fadeDirection = 0;
            this.transition = transition;
            state = Widget2State.TransitionOff;
            transition.Start();
            transitionPosition = transition.TransitionPosition;
        }

        private void UpdateTransition(GameTime gameTime)
        {
            bool running;

            if (transition != null)
            {
                running = transition.Update(gameTime);
                transitionPosition = transition.TransitionPosition;
            }
            else if (fadeDirection != 0)
            {
                // fadeDirection becomes nonzero only through a fade started with a positive time,
                // so fadeTime is never zero here. For example, 16 ms frames with a 320 ms fade
                // step by 0.05, which takes 20 frames. The value may overshoot past 1 or below 0
                // until Visible snaps it.
                transitionPosition += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / fadeTime.TotalMilliseconds) * fadeDirection;
                running = fadeDirection > 0 ? transitionPosition < 1 : transitionPosition > 0;
            }
            else
                return;

            if (running)
                return;

            // Only an out transition ends hidden; any other ending leaves the widget visible.
            if (state == Widget2State.TransitionOff)
            {
                Visible = false;
                DoAfterOutTransition();
            }
            else
            {
                Visible = true;
                DoAfterInTransition();
            }
        }

        /// <summary>
        /// Hook for resetting widget state at the start of every FadeInTransition and
        /// ExecuteInTransition.
        /// </summary>
        protected internal virtual void DoInitWidget()
        {
        }

        protected internal virtual void DoAfterInTransition()
        {
        }

        protected internal virtual void DoAfterOutTransition()
        {
        }
        #endregion

        #region Manager and children
        public virtual void SetFocus()
        {
        }

        public virtual void KillFocus()
        {
        }

        public void RegisterChild(IWidget widget)
        {
            Widget2 child = widget as Widget2;
            // Ignores widgets that are not Widget2 and duplicates, so each child is loaded,
            // updated and drawn once.
            if (child != null && !children.Contains(child))
                children.Add(child);
        }

        public void UnregisterChild(IWidget widget)
        {
            // For a widget that is not a Widget2 this removes null, which matches nothing in the
            // list.
            children.Remove(widget as Widget2);
        }

        public virtual void AddedToManager()
        {
        }

        public virtual void RemovedFromManager()
        {
        }
        #endregion
    }
}
