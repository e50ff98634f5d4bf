using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Localization;
using VALLALIN.Core.Widgets;

namespace VALLALIN.Core.UI
{
    /// <summary>
    /// A number whose bottom-right corner stands at (X, Y), raised by valuesOffset. Numbers of up
    /// to charCountL characters are set with the spacing charOffsetL, longer ones closer with
    /// charOffsetS. The font is "Fonts/" + the font name.
    /// </summary>
    public class ScoreText : Widget
    {
        private string fontName;
        private SpriteFont font;

        protected int valuesOffset;
        protected int charOffsetL;
        protected int charOffsetS;
        protected int charCountL;

        public Color TextColor = Color.White;
        public int X;
        public int Y;
        public int Value;

        public ScoreText(IWidgetManager manager, IWidget parent, string fontName)
            : base(manager, parent)
        {
            this.fontName = fontName;
        }

        public override void LoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>("Fonts/" + fontName);
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            font = null;
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            string text = MultiLanguageSupport.FormatNumber(Value, font, "N0");
            font.Spacing = text.Length <= charCountL ? charOffsetL : charOffsetS;
            Vector2 size = font.MeasureString(text);

            spriteBatch.Begin();
            try
            {
                spriteBatch.DrawString(font, text, new Vector2(X - size.X, Y - valuesOffset - size.Y), TextColor * transitionPosition);
            }
            finally
            {
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }
    }
}
