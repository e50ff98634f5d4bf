using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VALLALIN.Core.UI2
{
    /// <summary>
    /// The UI2 widgets' text drawing; the same as Core.UI.TextHelper for this TextAlignment.
    /// </summary>
    public static class TextHelper
    {
        public static void DrawTextEx(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            VALLALIN.Core.UI.TextHelper.DrawTextEx(batch, font, text, position, (VALLALIN.Core.UI.TextAlignment)alignment, scale, color);
        }
    }
}
