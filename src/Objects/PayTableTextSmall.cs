/*
 * Paytable score text in the "FontPt2" font. When highlighted, it switches to black text and draws
 * the small highlight mark behind it, faded by the transition position. The mark is drawn in its
 * own batch before base.Draw, so the text renders over it.
 */
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace VALLALIN.Objects
{
    public class PayTableTextSmall : ScoreText
	{
		Texture2D textureHighlight;

		bool highlighted;

		public bool Highlighted
		{
			get { return highlighted; }
			set 
            { 
                // The text color is updated only when the value actually changes, so repeated sets
                // with the same value leave TextColor as it is.
                if (value != highlighted)
                {
                    highlighted = value;

                    if (highlighted)
                        TextColor = Color.Black;
                    else
                        TextColor = Color.White;
                }
            }
		}

		public PayTableTextSmall(IWidgetManager manager, IWidget parent) : base(manager, parent, "FontPt2")
		{
			valuesOffset = 1;
			charOffsetL = 1;
			charOffsetS = 1;
			charCountL = 10;

			ContentName = "default";
		}

		public override void LoadContent(ContentManager content)
		{
			textureHighlight = content.Load<Texture2D> ("Textures/WinMarkSmall");

			base.LoadContent(content);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if ( Highlighted )
			{
				spriteBatch.Begin ();
				try {
					// Places the small mark so that its bottom-right corner is at (X+7, Y+1),
					// above and left of the text origin.
					spriteBatch.Draw (textureHighlight, new Vector2 (X - textureHighlight.Width + 7, Y - textureHighlight.Height + 1), Color.White * transitionPosition);
				} finally {
					spriteBatch.End ();
				}
			}

			base.Draw(spriteBatch);
		}
    }
}
