namespace VALLALIN.Objects
{
  using VALLALIN.Core.Interfaces;
  using VALLALIN.Core.Widgets;
  using Microsoft.Xna.Framework.Graphics;

  // used to custom overlay animation - e.g. winlines
  // are std. displayed before reelspin but need to be
  // displayed atop of reels for like add3, max5, etc.
  public class SlotAnimationsOverlay : Widget
  {
    private SlotAnimations animations;

    public SlotAnimationsOverlay(IWidgetManager manager, IWidget parent,
      SlotAnimations animations)
      : base(manager, parent)
    {
      this.animations = animations;
    }
    
    public  override void Draw(SpriteBatch spriteBatch)
    {
      if (this.animations.Enabled)
      {
        // DrawOverlay opens no batch of its own, so the widget opens one as other widgets do.
        spriteBatch.Begin();
        try
        {
          this.animations.DrawOverlay(spriteBatch);
        }
        finally
        {
          spriteBatch.End();
        }
      }
    }
  }
}
