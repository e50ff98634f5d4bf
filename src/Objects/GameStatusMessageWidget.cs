/*
 * Draws up to two status message panels, each a background texture with centered white text over
 * it. Text is drawn at Position and Text2 at a fixed 490 pixels to its left, and an empty string
 * hides that panel. LoadContent must run before Draw, since both panels use the loaded texture and
 * font.
 */
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.UI;
using VALLALIN.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace VALLALIN.Objects
{
    public class GameStatusMessageWidget : Widget
    {
        private Texture2D textureBk;
        private SpriteFont font;

        private Vector2 position;
        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public string Text = "";
        public string Text2 = "";

        public GameStatusMessageWidget(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
        }


        public override void LoadContent(ContentManager content)
        {
            textureBk = content.Load<Texture2D>("Textures/Gamebar/MessageWidget");

            font = content.Load<SpriteFont>("Textures/Gamebar/FontMessage");
        }

        public override void UnLoadContent()
        {
            textureBk = null;
            font = null;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (Text != "")
            {
                spriteBatch.Begin();
                try
                {
                    font.Spacing = -3;
                    spriteBatch.Draw(textureBk, Position, FadeColor);
                    // The text anchor is half the background width across and 12 pixels down, so
                    // centered alignment puts it over the panel's middle. Its color is scaled by
                    // transitionPosition so it fades along with the widget.
                    TextHelper.DrawText(spriteBatch, font, Text, position + new Vector2(textureBk.Width / 2, 12), TextAlignment.taCenter, 1, Color.White * transitionPosition);
                }
                finally
                {
                    spriteBatch.End();
                }
            }

            if (Text2 != "")
            {
                // Each panel opens its own Begin/End pair, so either one can be drawn without the
                // other.
                spriteBatch.Begin();
                try
                {
                    Vector2 pos = position - new Vector2(490, 0);
                    font.Spacing = -3;
                    spriteBatch.Draw(textureBk, pos, FadeColor);
                    TextHelper.DrawText(spriteBatch, font, Text2, pos + new Vector2(textureBk.Width / 2, 12), TextAlignment.taCenter, 1, Color.White * transitionPosition);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }
    }
}
