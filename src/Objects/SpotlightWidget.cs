/*
 * Swings a spotlight texture back and forth around its bottom-centre. Enabling resets the angle
 * and starts a one-second sweep. Each Update advances the sweep, and at each end it reverses
 * direction after a 50 ms pause.
 */
namespace VALLALIN.Objects
{
  using VALLALIN.Core.Widgets;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using Microsoft.Xna.Framework.Content;
  using VALLALIN.Core.Animation;
  using VALLALIN.Core.Interfaces;
  using VALLALIN.Core.SpriteBatchExt;
  using VALLALIN.Core.Timer;
  using System;

  public class SpotlightWidget : Widget
  {
    private Texture2D texture;
    private bool enabled = false;

    private float rotdeg = 25;
    private float rotdelta = 20;
    private float rot = 25;

    private Vector2 position;
    public override Vector2 Position
    {
      get
      {
        return position;
      }
      set
      {
        position = value;
      }
    }

    public bool Enabled
    {
      get
      {
        return enabled;
      }
      set
      {
        if (enabled != value)
        {
          enabled = value;

          // The sweep resets only on a change to true. With Direction 1 the angle becomes 60 -
          // 60·p, turning the beam from 60° toward 0° as p goes from 0 to 1; with Direction -1 it
          // becomes -60 + 60·p.
          if (enabled)
          {
            if (this.Direction < 0)
            {
              rotdeg = -60.0f;
              rotdelta = -60.0f;
              rot = 0.0f;
            }
            else
            {
              rotdeg = 60.0f;
              rotdelta = -60.0f;
              rot = 0.0f;
            }

            animation.Start(TimeSpan.FromMilliseconds(1000), 1);
          }
        }
      }
    }

    private TimeBasedAnimation animation = new TimeBasedAnimation();
    private SimpleTimer timer = new SimpleTimer();

    private int dir = 1; // left (-1) or right(1)
    public int Direction
    {
      get
      {
        return dir;
      }
      // A value of 0 passes the clamp, and the sweep then holds the angle at rotdeg.
      set
      {
        // set new
        if (dir != value)
          dir = MathHelper.Clamp(value, -1, 1);
      }
    }

    public SpotlightWidget(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
    }

    public override void LoadContent(ContentManager content)
    {
      if (this.CanLoadContent)
        this.texture = content.Load<Texture2D>("Textures/Win/Spotlight");

      // one must be called
      base.LoadContent(content);
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      spriteBatch.Begin();
      try
      {
        // The origin is the texture's bottom-centre; adding it to Position puts the unrotated
        // top-left at Position, while rotation pivots on the bottom edge.
        var center = new Vector2(texture.Width / 2, texture.Height);
        var pos = Position + center;

        spriteBatch.Draw(texture, pos, null,
           FadeColor * 0.7f, MathHelper.ToRadians(rot), center, 1.0f,
           SpriteEffects.None, 0);
      }
      finally
      {
        spriteBatch.End();
      }
      base.Draw(spriteBatch);
    }

    public override void Update(GameTime gameTime)
    {
      // During the pause both the sweep and base.Update are skipped.
      if (timer.Enabled)
      {
        timer.Update(gameTime);
        return;
      }

      if (animation.Enabled)
      {
        animation.Update(gameTime);
        if (!animation.Enabled)
        {
          // dir backs the Direction property, so each reversal also changes what Direction returns
          // and which side the next enable starts from. The next sweep continues from the last
          // computed angle.
          dir *= -1;
          animation.Start(TimeSpan.FromMilliseconds(1000), 1);

          rotdeg = rot;
          
          timer.Start(TimeSpan.FromMilliseconds(50));
        }
        rot = rotdeg + (rotdelta * animation.Position * dir);
      }

      base.Update(gameTime);
    }

    protected override void DoAfterOutTransition()
    {
      // Disabling after the fade-out lets the next Enabled = true reset the sweep.
      Enabled = false;
      base.DoAfterOutTransition();
    }
  }
}
