/*
 * Draws a button texture scaled by Scale, with an optional caption centred on it, and raises
 * OnClick when it is tapped. DoLoadContent loads the texture and the font named by SpriteFontName
 * at load time, and sizes the widget from the texture. DoHandleInput keeps the pressed flag in
 * step with the touches, and DoDraw reads that flag to pick the frame and the tint.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Widgets;

namespace VALLALIN.Core.UI2
{
    /// <summary>
    /// A push button with a caption centred on it. With twoFrames the texture holds the up and
    /// the down image side by side; otherwise the one image is drawn darker while pressed. A tap
    /// on an enabled button raises OnClick.
    /// </summary>
    internal class TextButton : Widget2
    {
        private string textureName;
        private bool twoFrames;
        private Texture2D texture;
        private SpriteFont font;
        private bool pressed;

        public string SpriteFontName { get; set; }
        public Color TextColor { get; set; }
        public float TextScale { get; set; }
        public float TextSpacing { get; set; }
        public string Caption { get; set; }
        public bool Enabled { get; set; }

        public Rectangle Bounds
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, Width, Height); }
        }

        public event EventHandler OnClick;

        public TextButton(IWidgetManager manager, IWidget parent, string textureName, bool twoFrames)
            : base(manager, parent)
        {
            this.textureName = textureName;
            this.twoFrames = twoFrames;
            TextColor = Color.White;
            TextScale = 1;
            Caption = "";
            Enabled = true;
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            font = content.Load<SpriteFont>(SpriteFontName);
            // Each frame of a two-frame texture is half its width. A 200-pixel texture gives Width
            // 100, with the up frame at x 0 and the down frame at x 100.
            Width = twoFrames ? texture.Width / 2 : texture.Width;
            Height = texture.Height;
        }

        public override void UnLoadContent()
        {
            texture = null;
            font = null;
            base.UnLoadContent();
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (!Enabled || texture == null)
                return;

            foreach (TouchLocation touch in touchState)
            {
                // Every touch in the collection overwrites pressed, so the last touch listed
                // decides. A Pressed or Moved touch outside Bounds clears it.
                if (touch.State == TouchLocationState.Pressed || touch.State == TouchLocationState.Moved)
                    pressed = Bounds.Contains(touch.Position.Transform());
                else if (touch.State == TouchLocationState.Released)
                    pressed = false;
            }

            foreach (GestureSample gesture in gestures)
            {
                // Only the first tap inside Bounds in a frame clicks, because the break stops
                // later taps in the same frame from raising OnClick again.
                if (gesture.GestureType == GestureType.Tap && Bounds.Contains(gesture.Position.Transform()))
                {
                    pressed = false;
                    if (OnClick != null)
                        OnClick(this, EventArgs.Empty);
                    break;
                }
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            // Selects the right-hand down frame only when the texture has two frames and the
            // button is pressed.
            Rectangle source = new Rectangle(twoFrames && pressed ? Width : 0, 0, Width, Height);
            Color buttonColor = color;
            // Multiplying a Color by a float scales alpha as well, so a disabled button is also
            // half transparent. A pressed one-frame button keeps its alpha and darkens its RGB:
            // white 255 becomes 178.
            if (!Enabled)
                buttonColor *= 0.5f;
            else if (pressed && !twoFrames)
                buttonColor = new Color(color.ToVector3() * 0.7f) { A = color.A };

            spriteBatch.Begin();
            try
            {
                spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, (int)(Width * Scale), (int)(Height * Scale)), source, buttonColor);

                if (Caption != "")
                {
                    font.Spacing = TextSpacing;
                    // The caption's top sits half a scaled line height above the centre. For
                    // example, with LineSpacing 40, TextScale 1 and Scale 1, the top is 20 pixels
                    // above the centre.
                    float textHeight = font.LineSpacing * TextScale * Scale;
                    Vector2 center = Position + new Vector2(Width, Height) * Scale / 2;
                    // The caption colour takes the button's alpha, so it fades with the widget and
                    // is halved when the button is disabled.
                    TextHelper.DrawTextEx(spriteBatch, font, Caption, new Vector2(center.X, center.Y - textHeight / 2), TextAlignment.taCenter,
                        TextScale * Scale, TextColor * (buttonColor.A / 255f));
                }
            }
            finally
            {
                // End runs in finally, so Begin and End stay paired even if a draw call throws.
                spriteBatch.End();
            }
        }
    }
}
