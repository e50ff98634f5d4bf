/*
 * Fills the manager's screen rectangle with one texture whose strength follows the widget's
 * transition position. LoadContent must run before Draw, because Draw uses the texture loaded by
 * TextureName.
 */
namespace VALLALIN.Objects
{
  using VALLALIN.Core.Interfaces;
  using VALLALIN.Core.Widgets;
  using VALLALIN.Core.SpriteBatchExt;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using Microsoft.Xna.Framework.Content;

  internal class BackgroundLight : Widget
  {
    public BackgroundLight(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
    }

    public override void LoadContent(ContentManager content)
    {
      // load standard light
      texture = content.Load<Texture2D>(this.TextureName);
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      spriteBatch.Begin();
      try
      {
        // White times transitionPosition scales every channel, so at 0.5 the light draws at half
        // strength.
        spriteBatch.Draw(texture, manager.ScreenRect, Color.White * this.transitionPosition);
      }
      finally
      {
        spriteBatch.End();
      }
    }

    // filename
    public string TextureName = @"Textures/BackgroundLight";
    private Texture2D texture;
  }
}
