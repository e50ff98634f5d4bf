/*
 * Shows one texture, loaded by asset name, as a widget. DoLoadContent reads TextureName, so it
 * must be set before content loads, and sizes the widget to the texture's unscaled pixel
 * dimensions. DoDraw opens and closes its own sprite batch for every draw.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Widgets;
using VALLALIN.Core.Interfaces;

namespace VALLALIN.Core.Widgets
{
    public class TextureWidget2 : Widget2
    {
        Texture2D texture;

        public string TextureName;

        public TextureWidget2(IWidgetManager manager, IWidget parent) : base(manager, parent) { }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(TextureName);
            // Width and Height ignore Scale, which is applied only when drawing.
            Width = texture.Width;
            Height = texture.Height;
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(texture, Position, null, color, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
            }
            finally
            {
                // End sits in finally so the batch opened above is closed even if Draw throws.
                spriteBatch.End();
            }
        }

    }

}
