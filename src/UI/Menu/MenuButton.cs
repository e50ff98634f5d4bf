/*
 * Tappable menu button whose texture holds two equal frames side by side: up on the left, down on
 * the right. A tap inside Bounds, or SimulateClick, starts a press sequence: DoUpdate runs a 150
 * ms down phase, then a 100 ms up phase, then waits for the reversed cross-fade to end before
 * raising OnClick, so the click fires after the animation. While stateAnimation runs, DoDraw
 * cross-fades the down frame over the up frame by stateAnimation.Position. Input is ignored while
 * InAnimation is true, so a second tap cannot restart a running sequence.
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
    class MenuButton : Widget2
    {
        /// <summary>
        /// Content path read in DoLoadContent, so it must be set before content loads to take
        /// effect.
        /// </summary>
        public string TextureName = "Textures/Menu/MenuButton";

        public bool Enabled = true;

        private Vector2 tapPosition = Vector2.Zero;

        private Texture2D texture;
        private int halfWidth;
        private int halfHeight;

        private Vector2 scaleFaktor = new Vector2(0.1f, 0.03f);

        private bool isDown = false;

        // 1= down animation, 2 = up animation, 3 = done
        private int state = 0;
        /// <summary>
        /// True from the start of a press until the sequence ends in state 3; DoHandleInput ignores
        /// input meanwhile.
        /// </summary>
        private bool animation = false;
        private bool pressed = false;
        /// <summary>
        /// Whether the finished sequence raises OnClick; StartPressAnimation(false) plays the
        /// animation without a click.
        /// </summary>
        private bool triggerClick = false;

        /// <summary>
        /// stateAnimation supplies the cross-fade alpha in DoDraw, while downAnimation times the
        /// down and up phases.
        /// </summary>
        private TimeBasedAnimation stateAnimation;
        private TimeBasedAnimation downAnimation;

        public bool InAnimation
        {
            get { return animation; }
        }

        public Rectangle Bounds
        {
            // Hit area used by IntersectWith, built from Position and the unscaled Width and
            // Height.
            get  { return new Rectangle((int)Position.X, (int)Position.Y, Width, Height); }
        }

        public bool Locked
        {
            get { return false; }
        }

        public event EventHandler OnClick;

        public MenuButton(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            stateAnimation = new TimeBasedAnimation();
            downAnimation = new TimeBasedAnimation();
        }

        public void SimulateClick()
        {
            StartPressAnimation(true);
        }

        internal void StartPressAnimation(bool triggerClick)
        {
            downAnimation.Start(TimeSpan.FromMilliseconds(150), 1);
            stateAnimation.Start(TimeSpan.FromMilliseconds(150), 1);
            // Returns to the up frame and state 1, so a press always plays from the top.
            isDown = false;
            state = 1;
            animation = true;
            pressed = false;
            this.triggerClick = triggerClick;
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(TextureName);
            // Width is half the texture width because the sheet holds two frames; e.g. a 400x100
            // texture gives 200x100 frames, halfWidth 100 and halfHeight 50.
            Width = texture.Width / 2; 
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
                // During a cross-fade the up frame is drawn fully and the down frame on top at
                // stateAnimation.Position opacity; otherwise a single frame is picked by isDown.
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
                // Down phase: once downAnimation stops, the state moves to the up phase, with both
                // animations restarted in the -1 direction.
                case 1:
                    stateAnimation.Update(gameTime);
                    if (downAnimation.Enabled)
                    {
                        downAnimation.Update(gameTime);
                        if (!downAnimation.Enabled)
                        {
                            state = 2;
                            isDown = true;

                            downAnimation.Start(TimeSpan.FromMilliseconds(100), -1);
                            stateAnimation.Start(TimeSpan.FromMilliseconds(150), -1);
                        }
                    }
                    break;
                // Up phase: once the 100 ms downAnimation stops, the button shows the up frame
                // while stateAnimation keeps fading.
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
                case 3:
                    if (stateAnimation.Enabled)
                    {
                        stateAnimation.Update(gameTime);
                        if (!stateAnimation.Enabled)
                        {
                            // OnClick is raised once, at the end of the fade, and only when the
                            // press asked for a click.
                            if (OnClick != null && triggerClick)
                            {
                                OnClick(this, EventArgs.Empty);
                            }
                            // The button takes taps again only once the fade has ended.
                            animation = false;
                        }
                    }
                    break;
            }
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Locked always returns false here, so only InAnimation and Enabled gate input.
            if (InAnimation || !Enabled || Locked)
            {
                return;
            }
            // Only the first gesture is checked, and only a Tap counts; its position goes through
            // Transform before the hit test.
            if (gestures.Count > 0)
            {
                GestureSample gesture = gestures[0];
                if (gesture.GestureType == GestureType.Tap)
                {
                    pressed = true;
                    tapPosition = gestures[0].Position.Transform();
                }
            }
            if (pressed)
            {
                if (IntersectWith(tapPosition))
                {
                    StartPressAnimation(true);
                    manager.SoundManager.PlaySoundNew("click");
                }
                // A tap outside the button is dropped rather than kept for a later frame.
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
            // The tap point becomes a 2x2 rectangle from (x - 1, y - 1), because
            // Rectangle.Intersects compares two rectangles rather than a point.
            Rectangle r = new Rectangle((int)position.X - (2 / 2),
                                        (int)position.Y - (2 / 2),
                                        (int)2,
                                        (int)2);
            return Bounds.Intersects(r);
        }

        protected Rectangle SourceRect(bool down)
        {
            // Frame 1 is used only when the button is enabled and down; a disabled button always
            // shows frame 0.
            int xOfs = 0;
            if (Enabled)
            {
                if (down)
                {
                    xOfs = 1;
                }
                else
                {
                    xOfs = 0;
                }
            }
            else
            {
                xOfs = 0;
            }
            return new Rectangle(xOfs*Width, 0, Width, Height);
        }
    }
}
