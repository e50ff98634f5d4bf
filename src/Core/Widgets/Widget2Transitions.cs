using System;
using Microsoft.Xna.Framework;

namespace VALLALIN.Core.Widgets
{
    /// <summary>
    /// A transition a Widget2 runs through ExecuteInTransition or ExecuteOutTransition.
    /// TransitionPosition runs from 0 to 1 over TransitionTime with direction 1, and from 1 to 0
    /// with direction -1; subclasses apply it to the widget.
    /// </summary>
    public abstract class Widget2Transition
    {
        public TimeSpan TransitionTime;
        public Widget2 Widget;
        public int TransitionDirection = 1;

        private float position;

        public float TransitionPosition
        {
            get { return position; }
        }

        internal void Start()
        {
            position = TransitionDirection < 0 ? 1 : 0;
            Apply(position);
        }

        /// <summary>
        /// Returns false once the end is reached; the end state is then applied.
        /// </summary>
        internal bool Update(GameTime gameTime)
        {
            float amount = TransitionTime > TimeSpan.Zero ? (float)(gameTime.ElapsedGameTime.TotalMilliseconds / TransitionTime.TotalMilliseconds) : 1;
            position = MathHelper.Clamp(position + amount * (TransitionDirection < 0 ? -1 : 1), 0, 1);

            bool running = TransitionDirection < 0 ? position > 0 : position < 1;
            if (running)
                Apply(position);
            else
                Finish();
            return running;
        }

        protected abstract void Apply(float position);

        protected virtual void Finish()
        {
            Apply(position);
        }
    }

    /// <summary>
    /// Grows the widget from nothing to Scale (direction 1) or shrinks it back (direction -1).
    /// </summary>
    public class Widget2ScaleTransition : Widget2Transition
    {
        public float Scale = 1;

        protected override void Apply(float position)
        {
            Widget.Scale = Scale * position;
        }

        /// <summary>
        /// A widget that has shrunk out keeps its full scale, so it is whole the next time it shows.
        /// </summary>
        protected override void Finish()
        {
            Widget.Scale = Scale;
        }
    }

    /// <summary>
    /// Slides the widget in from Offset to where it stands (direction 1), or out from where it
    /// stands to Offset (direction -1); afterwards it is back at its own place.
    /// </summary>
    internal class Widget2SlideTransition : Widget2Transition
    {
        public Vector2 Offset;

        private Vector2 origin;
        private bool started;

        protected override void Apply(float position)
        {
            if (!started)
            {
                origin = Widget.TopLeft;
                started = true;
            }
            Widget.TopLeft = origin + Offset * (1 - position);
        }

        protected override void Finish()
        {
            Widget.TopLeft = origin;
        }
    }
}
