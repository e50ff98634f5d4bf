/*
 * Loads one texture by name through the content manager, takes its pixel size as the widget size,
 * and draws it at a settable position tinted by the inherited fade color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.SpriteBatchExt;

namespace VALLALIN.Core.Widgets
{
	public class TextureWidget: Widget
	{
		#region Fields

		private Texture2D texture;
		private Vector2 position;
		public string TextureName;
		public int Width, Height;

		#endregion

		#region Properties

		public override Vector2 Position
		{
			get { return this.position; }
			set { this.position = value; }
		}

		#endregion

		#region Constructor

		public TextureWidget (IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
		}

		#endregion

		#region Methods

		public override void LoadContent(ContentManager content)
		{
			if (this.CanLoadContent) {
				// Runs only when CanLoadContent allows; the loaded texture's dimensions then
				// replace any Width and Height set earlier.
				this.texture = content.Load<Texture2D>(this.TextureName);

				// set size
				this.Width = texture.Width;
				this.Height = texture.Height;
			}
		}

		public override void UnLoadContent ()
		{
			this.texture = null;
			base.UnLoadContent ();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			// Each draw begins its own batch, and the finally block still calls End if drawing
			// throws.
			try {
				spriteBatch.Draw(this.texture, this.Position, this.FadeColor);
			} finally {
				spriteBatch.End();
			}
		}

		#endregion
	}
}
