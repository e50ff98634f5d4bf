/*
 * Toggle button drawn from a strip of buttonCount + 1 equal frames: Button picks the icon frame,
 * and the last frame is an overlay drawn when the button is unchecked. DoHandleInput tracks a
 * touch held inside Bounds to draw a pressed look, and a Tap gesture inside Bounds flips Checked,
 * plays a click and raises OnClick. The caption is either the fixed caption, when SimpleButton is
 * set, or CheckedCaption or UnCheckedCaption by state, drawn centred near the bottom of the
 * button.
 */
using System;
using System.Collections.Generic;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.UI2;
using VALLALIN.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace VALLALIN.UI.Menu
{
    class MenuCheckButton : Widget2
    {
        /// <summary>
        /// Frame index of the icon, meant to be 0 to buttonCount - 1, since frame buttonCount is
        /// the unchecked overlay.
        /// </summary>
        public int Button;
        public bool Checked = true;

        public string Caption 
        {
            // The setter writes only the fixed caption, which the getter returns only when
            // SimpleButton is true.
            get { return SimpleButton ? caption : (Checked ? CheckedCaption : UnCheckedCaption); }
            set { caption = value; }
        }

        public bool Enabled = true;

        public string CheckedCaption = "";

        public string UnCheckedCaption = "";

        public bool SimpleButton = false;

        /// <summary>
        /// Added to the bottom-centre point before scaling; the default -14 lifts the caption up
        /// into the button.
        /// </summary>
        public Vector2 CaptionOffset = new Vector2(0, -14);

        private string textureName = "";
        private Texture2D texture;
        private int buttonCount = 2;

        private bool isPressed;

        private bool isKeyDown = false;

        private string caption = "";

        private SpriteFont font;

        public Rectangle Bounds
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Width * Scale), (int)(Height * Scale)); }
        }

        public event EventHandler OnClick;

        public MenuCheckButton(IWidgetManager manager, IWidget parent, string textureName, int buttonCount)
            : base(manager, parent)
        {
            this.textureName = textureName;
            this.buttonCount = buttonCount;
        }

        protected override void DoLoadContent(ContentManager defaultContent)
        {
            font = defaultContent.Load<SpriteFont>("Fonts/fontHighscore");

            texture = defaultContent.Load<Texture2D>(textureName);
            // A strip of buttonCount + 1 frames; e.g. a 480-pixel texture with buttonCount 3 gives
            // Width 120, icons at x 0, 120 and 240 and the overlay at x 360.
            Width = texture.Width / (buttonCount + 1);
            Height = texture.Height;
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            DrawButton(spriteBatch);
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (Enabled && texture != null)
            {
                bool tapped = false;
                Vector2 tapPosition = Vector2.Zero;

                // The first touch in Pressed or Released state decides isPressed: a press inside
                // sets it, a press outside or a release clears it, and Moved touches leave it
                // unchanged.
                foreach (TouchLocation loc in touchState)
                {
                    if (loc.State == TouchLocationState.Pressed)
                    {
                        if (IntersectWith(loc.Position.Transform()))
                        {
                            isPressed = true;
                            break;
                        }
                        else
                        {
                            isPressed = false;
                            break;
                        }
                    }
                    else if (loc.State == TouchLocationState.Released)
                    {
                        isPressed = false;
                        break;
                    }
                }

                // Only the first gesture counts, and only if it is a Tap.
                if (gestures.Count > 0)
                {
                    GestureSample gesture = gestures[0];
                    if (gesture.GestureType == GestureType.Tap)
                    {
                        tapped = true;
                        tapPosition = gestures[0].Position.Transform();
                    }
                }

                // isKeyDown blocks repeat clicks while consecutive frames each carry a tap; any
                // frame without a tap clears it.
                if (tapped)
                {
                    if (!isKeyDown)
                    {
                        if (IntersectWith(tapPosition))
                        {
                            DoClick();
                            isPressed = false;
                            isKeyDown = true;
                        }
                    }
                }
                else
                {
                    isKeyDown = false;
                }
            }
        }

        protected void DoClick()
        {
            manager.SoundManager.PlaySoundNew("click");
            // Checked flips before OnClick, so handlers read the new state.
            Checked = !Checked;
            if (OnClick != null)
            {
                OnClick(this, EventArgs.Empty);
            }
        }

        protected bool IntersectWith(Vector2 position)
        {
            Rectangle r = new Rectangle((int)position.X - (2 / 2),
                                        (int)position.Y - (2 / 2),
                                        (int)2,
                                        (int)2);
            return Bounds.Intersects(r);
        }

        protected Rectangle SrcRect(int index)
        {
            return new Rectangle(index * Width, 0, Width, Height);
        }

        protected void DrawButton(SpriteBatch batch)
        {
            batch.Begin();
            try
            {
                Vector2 position = Position;
                Color color = Color.White;
                // A held touch tints the button light yellow and shifts it by (1, 2) pixels; a
                // disabled button is drawn at 80% of that color.
                if (isPressed)
                {
                    color = Color.LightYellow;
                    position += new Vector2(1, 2);
                }
                if (!Enabled)
                {
                    color *= 0.8f;
                }
                // Unchecked: the icon at half alpha, with the overlay frame at full color on top.
                if (Checked || SimpleButton)
                {
                    batch.Draw(texture, position, SrcRect(Button), color, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
                }
                else
                {
                    batch.Draw(texture, position, SrcRect(Button), color * 0.5f, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
                    batch.Draw(texture, position, SrcRect(buttonCount), color, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
                }

                if (Caption != "")
                {
                    // Spacing is set on the loaded font before each caption draw. The caption is
                    // centred at the frame's bottom centre plus CaptionOffset, all scaled; e.g.
                    // Width 120, Height 100 and Scale 1 put it at Position + (60, 86).
                    font.Spacing = -3;
                    TextHelper.DrawTextEx(batch, font, Caption, Position + (new Vector2(Width / 2, Height) + CaptionOffset) * Scale, TextAlignment.taCenter, Scale, Color.White);
                }
            }
            finally { batch.End(); }
        }
    }
}
