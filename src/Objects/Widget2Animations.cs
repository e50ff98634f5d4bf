namespace VALLALIN.Objects
{
  using VALLALIN.Core.Widgets;
  using Microsoft.Xna.Framework;
  using VALLALIN.Core.Animation;
  using Microsoft.Xna.Framework.Graphics;
  using VALLALIN.Core.Interfaces;
  using VALLALIN.Core.SpriteBatchExt;
  using VALLALIN.Core.Timer;

  /// <summary>
  /// Drives a widget from a time-based animation; subclasses map the 0..1 position to widget state.
  /// </summary>
  public class Widget2Animation
  {
    public bool Enabled
    {
      get
      {
        return enabled;
      }
    }

    public int Direction
    {
      get
      {
        return dir;
      }
    }

    private TimeBasedAnimation animation = new TimeBasedAnimation();
    private bool enabled = false;
    private int dir = 1; // left (-1) or right(1)
    private Widget2 widget;

    public Widget2Animation(Widget2 widget)
    {
      this.widget = widget;
    }

    /// <summary>
    /// Direction takes the new dir before InitAnimation runs, so subclasses see the direction of
    /// this start.
    /// </summary>
    public void Start(System.TimeSpan duration, int dir)
    {
      this.dir = dir;
      this.InitAnimation(this.widget);
      animation.Start(duration, dir);
      enabled = true;
    }

    public void Update(GameTime gameTime)
    {
      if (enabled)
      {
        // update animation
        animation.Update(gameTime);

        // "use" animation
        UpdateAnimation(animation.Position, widget);

        // restore animation opact
        enabled = animation.Enabled;
      }
    }

    protected virtual void InitAnimation(Widget2 widget)
    {
    }

    protected virtual void UpdateAnimation(float delta, Widget2 widget)
    {
      // this class has nothing to do with delta here 
      // please override
    }
  }

  public class FacebookAnimation : Widget2Animation
  {
    public FacebookAnimation(Widget2 widget)
      : base(widget)
    {
    }

    protected override void InitAnimation(Widget2 widget)
    {
      // if to the right / set position
      if (this.Direction > 0)
        widget.TopLeft = new Vector2(-134, 435);
    }

    /// <summary>
    /// Slides between X = -134 and X = 10: at delta 0.5 moving right, -134 + 72 = -62. Moving left,
    /// delta runs from 1 to 0, so X runs from 10 to -134.
    /// </summary>
    protected override void UpdateAnimation(float delta, Widget2 widget)
    {
      int posX;

      // where to
      if (this.Direction > 0)
        posX = (int)System.Math.Round(-134 + (144 * delta));
      else
        posX = (int)System.Math.Round(10 - (144 * (1 - delta)));

      widget.TopLeft = new Vector2(posX, widget.Position.Y);
    }
  }
}
