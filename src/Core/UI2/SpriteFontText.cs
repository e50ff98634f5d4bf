using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using VALLALIN.Core.Animation;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Localization;
using VALLALIN.Core.Widgets;

namespace VALLALIN.Core.UI2
{
    /// <summary>
    /// A line of text in a sprite font, aligned on its position. A numeric text can count to a
    /// new value (AnimateValue); with FormatNumber it is shown with the culture's digit grouping.
    /// </summary>
    internal class SpriteFontText : Widget2
    {
        private string fontName;
        private SpriteFont font;
        private string text = "";

        private TimeBasedAnimation animation = new TimeBasedAnimation();
        private int animationFrom;
        private int animationTo;

        public TextAlignment Alignment { get; set; }
        public float Spacing { get; set; }
        public Color TextColor { get; set; }
        public bool FormatNumber { get; set; }

        /// <summary>
        /// Setting the text ends a running count.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                animation.Stop();
                text = value ?? "";
            }
        }

        public bool InAnimation
        {
            get { return animation.Enabled; }
        }

        public SpriteFontText(IWidgetManager manager, IWidget parent, string fontName)
            : base(manager, parent)
        {
            this.fontName = fontName;
            TextColor = Color.White;
        }

        /// <summary>
        /// Counts from the value shown to the value aimed at plus addValue; a count that is still
        /// running goes on from where it is.
        /// </summary>
        public void AnimateValue(int addValue, TimeSpan time)
        {
            int target = InAnimation ? animationTo : Number(text);
            animationFrom = Number(text);
            animationTo = target + addValue;
            animation.Start(time, 1);
            if (!animation.Enabled)
                text = animationTo.ToString();
        }

        public void AbortAnimation()
        {
            if (InAnimation)
                Text = animationTo.ToString();
        }

        protected override void DoLoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>(fontName);
        }

        public override void UnLoadContent()
        {
            font = null;
            base.UnLoadContent();
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            if (InAnimation)
            {
                animation.Update(gameTime);
                text = InAnimation ? ((int)Math.Round(MathHelper.Lerp(animationFrom, animationTo, animation.Position))).ToString() : animationTo.ToString();
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (font == null || text == "")
                return;

            int value;
            string shown = FormatNumber && int.TryParse(text, out value) ? MultiLanguageSupport.FormatNumber(value, font, "N0") : text;

            spriteBatch.Begin();
            try
            {
                font.Spacing = Spacing;
                TextHelper.DrawTextEx(spriteBatch, font, shown, Position, Alignment, Scale, TextColor * (color.A / 255f));
            }
            finally
            {
                spriteBatch.End();
            }
        }

        private static int Number(string text)
        {
            int value;
            int.TryParse(text, out value);
            return value;
        }
    }
}
