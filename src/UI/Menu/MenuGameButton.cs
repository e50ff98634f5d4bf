/*
 * Tappable button whose texture holds three equal frames, up, disabled and down, chosen by
 * SourceRect. A tap inside the scaled Bounds, or SimulateClick, starts a 150 ms press; DoUpdate
 * goes from the down phase straight to the final state, which raises OnClick if the cross-fade has
 * stopped and then clears InAnimation. After a press the button stays on the down frame until
 * Reset clears isDown or a new press starts.
 */
using System;
using System.Collections.Generic;
using VALLALIN.Core.Animation;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.UI;
using VALLALIN.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace VALLALIN.UI.Menu
{
    class MenuGameButton : Widget2
    {
        public bool Enabled = true;

        private Vector2 tapPosition = Vector2.Zero;

        private Texture2D texture;
        private int halfWidth;
        private int halfHeight;

        /// <summary>
        /// Selects the down frame when no cross-fade is running; set at the end of the down phase
        /// and cleared only by Reset or a new press.
        /// </summary>
        private bool isDown = false;

        // 1= down animation, 2 = up animation, 3 = done
        private int state = 0;
        private bool animation = false;
        private bool pressed = false;
        private bool triggerClick = false;

        private TimeBasedAnimation stateAnimation;
        private TimeBasedAnimation downAnimation;

        public bool InAnimation
        {
            get { return animation; }
        }

        public Rectangle Bounds
        {
            get  { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Width * Scale), (int)(Height * Scale)); }
        }

        public event EventHandler OnClick;

        public MenuGameButton(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            stateAnimation = new TimeBasedAnimation();
            downAnimation = new TimeBasedAnimation();
        }

        public void SimulateClick()
        {
            StartPressAnimation(true);
        }

        /// <summary>
        /// Clears the down frame that a finished press leaves showing.
        /// </summary>
        public void Reset()
        {
            isDown = false;
        }

        /// <summary>
        /// Starts both 150 ms animations forward and enters state 1; triggerClick decides whether
        /// the finished press raises OnClick.
        /// </summary>
        internal void StartPressAnimation(bool triggerClick)
        {
            downAnimation.Start(TimeSpan.FromMilliseconds(150), 1);
            stateAnimation.Start(TimeSpan.FromMilliseconds(150), 1);
            isDown = false;
            state = 1;
            animation = true;
            pressed = false;
            this.triggerClick = triggerClick;
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Textures/Menu/MenuGameButton");
            // Three frames across; e.g. a 600-pixel texture gives Width 200, with frames at x 0,
            // 200 and 400.
            Width = texture.Width / 3;
            Height = texture.Height;

            halfHeight = Height / 2;
            halfWidth = Width / 2;
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                Vector2 position = Position;
                // While stateAnimation runs, the down frame fades in over the up frame; afterwards
                // the frame follows isDown.
                if (stateAnimation.Enabled)
                {
                    spriteBatch.Draw(texture, new Rectangle((int)(position.X),
                                                            (int)(position.Y),
                                                            (int)(Width * Scale),
                                                            (int)(Height * Scale)),
                                              SourceRect(false),
                                              color);
                    spriteBatch.Draw(texture, new Rectangle((int)(position.X),
                                                            (int)(position.Y),
                                                            (int)(Width * Scale),
                                                            (int)(Height * Scale)),
                                              SourceRect(true),
                                              color * stateAnimation.Position);
                }
                else
                {
                    spriteBatch.Draw(texture, new Rectangle((int)(position.X),
                                                            (int)(position.Y),
                                                            (int)(Width * Scale),
                                                            (int)(Height * Scale)),
                                              SourceRect(isDown),
                                              color);
                }
            }
            finally { spriteBatch.End(); }
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            switch (state)
            {
                // Down phase: when downAnimation stops, the state goes directly to 3 and the down
                // frame is kept.
                case 1:
                    stateAnimation.Update(gameTime);
                    if (downAnimation.Enabled)
                    {
                        downAnimation.Update(gameTime);
                        if (!downAnimation.Enabled)
                        {
                            state = 3;
                            isDown = true;
                        }
                    }
                    break;
                case 2:
                    stateAnimation.Update(gameTime);
                    if (downAnimation.Enabled)
                    {
                        downAnimation.Update(gameTime);
                        if (!downAnimation.Enabled)
                        {
                            state = 3;
                            isDown = false;
                        }
                    }
                    break;
                // Runs once per press: OnClick is raised only if stateAnimation has stopped, then
                // InAnimation clears and state -1 matches no case, so DoUpdate idles until the
                // next press.
                case 3:
                    if (!stateAnimation.Enabled)
                    {
                        if (OnClick != null && triggerClick)
                        {
                            OnClick(this, EventArgs.Empty);
                        }
                    }
                    animation = false;
                    state = -1;
                    break;
            }
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Input is ignored while a press is running or while the button is disabled.
            if (InAnimation || !Enabled)
            {
                return;
            }
            if (gestures.Count > 0)
            {
                GestureSample gesture = gestures[0];
                if (gesture.GestureType == GestureType.Tap)
                {
                    pressed = true;
                    tapPosition = gestures[0].Position.Transform();
                }
            }
            // A tap outside Bounds is dropped, and pressed is reset either way.
            if (pressed)
            {
                if (IntersectWith(tapPosition))
                {
                    StartPressAnimation(true);
                    manager.SoundManager.PlaySoundNew("click");
                }
                pressed = false;
            }
        }

        public void HorizontalCenter(int y)
        {
            // Centres with the unscaled Width; e.g. ScreenRect width 800 and Width 200 gives X =
            // 300.
            Position = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, y);
        }

        protected bool IntersectWith(Vector2 position)
        {
            // Hit-tests a 2x2 rectangle from (x - 1, y - 1) at the transformed tap against the
            // scaled Bounds.
            Rectangle r = new Rectangle((int)position.X - (2 / 2),
                                        (int)position.Y - (2 / 2),
                                        (int)2,
                                        (int)2);
            return Bounds.Intersects(r);
        }

        protected Rectangle SourceRect(bool down)
        {
            // Frame 0 is up, 2 is down, and 1 is used whenever Enabled is false, whatever down is;
            // e.g. Width 200 with down true gives source x 400.
            int xOfs = 0;
            if (Enabled)
            {
                if (down)
                {
                    xOfs = 2;
                }
                else
                {
                    xOfs = 0;
                }
            }
            else
            {
                xOfs = 1;
            }
            return new Rectangle(xOfs * Width, 0, Width, Height);
        }
    }
}
