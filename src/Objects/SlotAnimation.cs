using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace VALLALIN.Objects
{
    /// <summary>
    /// Base of the symbol animations, drawn by their owner at a given position. Enabling starts
    /// the frames at 0; they advance at animationFramesPerSecond and either loop or, with
    /// AnimationType.RunOnce, stop on the last frame, which ends `animation` and raises
    /// OnFinished. Scale shrinks or grows about the middle of Width x Height (scaleOffset).
    /// </summary>
    public class SlotAnimation
    {
        private bool enabled;
        private int frameCount;
        private float scale = 1;
        private TimeSpan frameTime = TimeSpan.Zero;

        /// <summary>
        /// True while the frames run.
        /// </summary>
        protected bool animation;
        protected int animationIndex = -1;
        protected int animationFramesPerSecond = 15;
        protected Vector2 scaleOffset = Vector2.Zero;

        public bool isLoaded;
        public AnimationType Type = AnimationType.Loop;
        public int Width;
        public int Height;

        public event EventHandler OnFinished;

        public SlotAnimation(int frameCount)
        {
            this.frameCount = frameCount;
        }

        public virtual bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                animation = value;
                animationIndex = value ? 0 : -1;
                frameTime = TimeSpan.Zero;
            }
        }

        public float Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                scaleOffset = new Vector2(Width, Height) * (1 - value) / 2;
            }
        }

        public virtual void LoadContent(ContentManager content)
        {
        }

        public virtual void ReleaseContent()
        {
            isLoaded = false;
        }

        public virtual void Update(GameTime gameTime)
        {
            if (!enabled || !animation || frameCount == 0)
                return;

            frameTime += gameTime.ElapsedGameTime;
            TimeSpan frameLength = TimeSpan.FromSeconds(1.0 / animationFramesPerSecond);
            while (animation && frameTime >= frameLength)
            {
                frameTime -= frameLength;
                animationIndex++;
                if (animationIndex >= frameCount)
                {
                    if (Type == AnimationType.Loop)
                        animationIndex = 0;
                    else
                    {
                        animationIndex = frameCount - 1;
                        animation = false;
                        DoOnFinished();
                    }
                }
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch)
        {
        }

        protected void DoOnFinished()
        {
            if (OnFinished != null)
                OnFinished(this, EventArgs.Empty);
        }
    }
}
