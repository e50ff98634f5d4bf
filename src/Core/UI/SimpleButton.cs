/*
 * Shows one texture at (X, Y) whose size gives Bounds, and turns touch input into a pressed look
 * and clicks. HandleInput first updates the pressed flag from the raw touches, then clicks on the
 * first tap inside Bounds, recording its position in LastTouch before OnClick is raised;
 * SimulateClick takes the same path with the centre of Bounds. Input is ignored while disabled or
 * before content is loaded.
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

namespace VALLALIN.Core.UI
{
    /// <summary>
    /// A button of one image at (X, Y), driven by its owner: a tap on it raises OnClick and keeps
    /// the tap position in LastTouch. Pressed it is drawn darker, disabled at half strength. With
    /// BatchDraw unset, Draw expects the owner's batch to be begun.
    /// </summary>
    internal class SimpleButton : Widget
    {
        private string textureName;
        private Texture2D texture;
        /// <summary>
        /// Set while a touch is down or moving inside Bounds; only Draw reads it.
        /// </summary>
        private bool pressed;

        public int X;
        public int Y;
        public bool BatchDraw = true;
        public bool Enabled { get; set; }

        public Vector2 LastTouch { get; private set; }

        public int Width
        {
            // Zero before loading, so Bounds is empty and contains no tap.
            get { return texture != null ? texture.Width : 0; }
        }

        public int Height
        {
            get { return texture != null ? texture.Height : 0; }
        }

        public Rectangle Bounds
        {
            get { return new Rectangle(X, Y, Width, Height); }
        }

        public event EventHandler OnClick;

        public SimpleButton(IWidgetManager manager, IWidget parent, string textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
            Enabled = true;
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            texture = null;
            base.UnLoadContent();
        }

        /// <summary>
        /// Clicks as if tapped in the middle of the button.
        /// </summary>
        public void SimulateClick()
        {
            // Unlike a tap it skips the Enabled check. Center uses integers: X = 10 and width 101
            // give 60.
            LastTouch = new Vector2(Bounds.Center.X, Bounds.Center.Y);
            DoClick();
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (!Enabled || texture == null)
                return;

            // Touches are applied in order, so the last one in the collection decides pressed.
            foreach (TouchLocation touch in touchState)
            {
                if (touch.State == TouchLocationState.Pressed || touch.State == TouchLocationState.Moved)
                    pressed = Bounds.Contains(touch.Position.Transform());
                else if (touch.State == TouchLocationState.Released)
                    pressed = false;
            }

            foreach (GestureSample gesture in gestures)
            {
                if (gesture.GestureType == GestureType.Tap)
                {
                    Vector2 position = gesture.Position.Transform();
                    if (Bounds.Contains(position))
                    {
                        // Cleared so the button does not stay dark after the click.
                        pressed = false;
                        LastTouch = position;
                        DoClick();
                        // At most one click per call, however many taps fall inside.
                        break;
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Color color = FadeColor;
            // Disabled takes precedence over pressed; a pressed button keeps its alpha and scales
            // red, green and blue to 70 percent.
            if (!Enabled)
                color *= 0.5f;
            else if (pressed)
                color = new Color(color.ToVector3() * 0.7f) { A = color.A };

            // With BatchDraw off the owner's begun batch is used and is neither begun nor ended
            // here.
            if (BatchDraw)
                spriteBatch.Begin();
            try
            {
                spriteBatch.Draw(texture, new Vector2(X, Y), color);
            }
            finally
            {
                if (BatchDraw)
                    spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }

        private void DoClick()
        {
            // Without subscribers a click has no effect.
            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        }
    }
}
