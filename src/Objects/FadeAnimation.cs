/*
 * Moves fadePosition linearly toward a bound on each Update, showing the widget on fade-in and
 * hiding it when a fade-out ends. The two start methods set the direction, bounds and duration,
 * and UpdateAnimation then steps and clamps the value until a bound is hit.
 */
namespace VALLALIN.Objects
{
  using VALLALIN.Core.Widgets;
  using Microsoft.Xna.Framework;
  using VALLALIN.Core.Animation;
  using Microsoft.Xna.Framework.Graphics;
  using VALLALIN.Core.Interfaces;
  using VALLALIN.Core.SpriteBatchExt;
  using VALLALIN.Core.Timer;
  using System;

  internal class FadeAnimation : Widget
  {
    internal float fadePosition = 0;
    private TimeSpan fadeTime = TimeSpan.Zero;
    private int fadeDirection = 0;
    private float fadeMin = 0;
    private float fadeMax = 0;
    private bool enabled = false;

    public int X { get; set; }
    public int Y { get; set; }

    protected float FadePosition
    {
      get
      {
        return fadePosition;
      }
    }

    public FadeAnimation(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
      this.Visible = false;
    }

    public override void Update(GameTime gameTime)
    {
      if (enabled)
      {
        enabled = UpdateAnimation(gameTime, fadeTime, fadeDirection);
        if (!enabled)
        {
          if (fadeDirection < 0)
          {
            this.Visible = false;
          }
        }
      }
      base.Update(gameTime);
    }

    public void FadeInAnimation(TimeSpan time, float value)
    {
      // Fade-in starts only from exactly 0 and always targets 0.8, so the call does nothing while
      // the value sits above 0, even partway through a fade-out.
      if (fadePosition == 0)
      {
        fadeDirection = 1;
        fadeTime = time;
        fadeMin = 0f;
        fadeMax = 0.8f;
        this.enabled = true;

        this.Visible = true;
        fadePosition = MathHelper.Clamp(fadePosition, fadeMin, fadeMax);
      }
    }

    public void FadeOutAnimation(TimeSpan time)
    {
      // Fade-out runs from the current value down to 0 at the same rate per unit, so a fade from
      // 0.8 takes 0.8 of the given time.
      if (fadePosition != 0)
      {
        fadeDirection = -1;
        fadeTime = time;
        this.fadeMin = 0f;
        this.fadeMax = fadePosition;
        this.enabled = true;
        fadePosition = MathHelper.Clamp(fadePosition, fadeMax, fadeMin);
      }
    }

    protected bool UpdateAnimation(GameTime gameTime, TimeSpan time, int direction)
    {
      var d = 0f;

      // Each frame adds elapsed/time: with a 500 ms time and 16 ms frames the step is 0.032, so
      // going from 0 to 0.8 takes about 400 ms. A zero time jumps a full unit in one frame.
      if (time == TimeSpan.Zero)
        d = 1.0f;
      else
        d = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

      this.fadePosition += d * direction;

      // hit min max ?
      if (((direction < 0) && (fadePosition <= fadeMin)) ||
        ((direction > 0) && (fadePosition >= fadeMax)))
      {
        fadePosition = MathHelper.Clamp(fadePosition, fadeMin, fadeMax);
        return false;
      }
      return true;
    }
  }
}
