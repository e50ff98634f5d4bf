using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VALLALIN.Core.UI
{
    /// <summary>
    /// Draws text aligned on a point: the point is the left end, the middle or the right end of
    /// the text's top edge. Lines of a multi-line text are lineSpacing pixels apart (scaled).
    /// </summary>
    public static class TextHelper
    {
        public static void DrawText(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            float width = font.MeasureString(text).X * scale;
            if (alignment == TextAlignment.taCenter)
                position.X -= width / 2;
            else if (alignment == TextAlignment.taRight)
                position.X -= width;

            batch.DrawString(font, text, position, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Like DrawText, but leaves out characters the font cannot draw (player names come from
        /// other devices and the server).
        /// </summary>
        public static void DrawTextEx(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            DrawText(batch, font, Drawable(text, font), position, alignment, scale, color);
        }

        public static void DrawTextMultiline(SpriteBatch batch, SpriteFont font, string[] lines, int lineSpacing, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            for (int i = 0; i < lines.Length; i++)
                DrawTextEx(batch, font, lines[i], position + new Vector2(0, i * lineSpacing * scale), alignment, scale, color);
        }

        /// <summary>
        /// The top-left corner that centres the text in the bounds.
        /// </summary>
        public static Vector2 CenterText(string text, SpriteFont font, Rectangle bounds)
        {
            return CenterText(new string[] { text }, font, 0, bounds);
        }

        public static Vector2 CenterText(string[] lines, SpriteFont font, int lineSpacing, Rectangle bounds)
        {
            Vector2 size = MeasureString(lines, lineSpacing, font);
            return new Vector2(bounds.Center.X - size.X / 2, bounds.Center.Y - size.Y / 2);
        }

        public static Vector2 MeasureString(string[] lines, int lineSpacing, SpriteFont font)
        {
            Vector2 size = Vector2.Zero;
            foreach (string line in lines)
                size.X = MathHelper.Max(size.X, font.MeasureString(Drawable(line, font)).X);
            if (lines.Length > 0)
                size.Y = (lines.Length - 1) * lineSpacing + font.LineSpacing;
            return size;
        }

        private static string Drawable(string text, SpriteFont font)
        {
            if (font.DefaultCharacter != null)
                return text;

            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (font.Characters.Contains(c))
                    result.Append(c);
            }
            return result.ToString();
        }
    }
}
