/*
 * Widget2 version of the full-screen light. DoLoadContent loads the texture named by TextureName,
 * and DoDraw stretches it over the manager's screen rectangle, tinted by LightColor and limited by
 * MaxOpacity.
 */
namespace VALLALIN.Objects
{
  using VALLALIN.Core.Interfaces;
  using VALLALIN.Core.Widgets;
  using VALLALIN.Core.SpriteBatchExt;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using Microsoft.Xna.Framework.Content;

  internal class BackgroundLight2 : Widget2
  {
    public BackgroundLight2(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
    }

    protected override void DoLoadContent(ContentManager content)
    {
      texture = content.Load<Texture2D>(this.TextureName);
    }

    protected override void DoDraw(SpriteBatch spriteBatch, Color color)
    {
      spriteBatch.Begin();
      try
      {
        // Opacity is transitionPosition times MaxOpacity: with MaxOpacity 0.6 and transition 0.5
        // the tint is LightColor * 0.3.
        spriteBatch.Draw(texture, manager.ScreenRect,
          this.LightColor * (this.transitionPosition * this.MaxOpacity));
      }
      finally
      {
        spriteBatch.End();
      }
    }

    // filename
    public string TextureName = @"Textures/BackgroundLight";
    public Color LightColor = Color.White;
    public float MaxOpacity = 1.0f;
    private Texture2D texture;
  }
}
