/*
 * Owns a left and a right SpotlightWidget and drives them as one. Enabled, fade transitions,
 * content loading, updates and drawing are passed to both children, and updates and drawing are
 * skipped while disabled.
 */
namespace VALLALIN.Objects
{
  using VALLALIN.Core.Interfaces;
  using VALLALIN.Core.SpriteBatchExt;
  using VALLALIN.Core.Widgets;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Content;
  using Microsoft.Xna.Framework.Graphics;
  using System;

  public class Spotlights : Widget
  {
    private bool enabled = false;

    private SpotlightWidget spotLeft;
    private SpotlightWidget spotRight;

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
          // Each enable restarts both sweeps, because a SpotlightWidget resets its sweep only when
          // its Enabled changes to true.
          spotRight.Enabled = value;
          spotLeft.Enabled = value;
        }
      }
    }

    public Spotlights(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
      spotLeft = new SpotlightWidget(manager, this);
      spotLeft.Position = new Vector2(0 - 10, 40);

      spotRight = new SpotlightWidget(manager, this);
      spotRight.Position = new Vector2(640 + 20, 40);
      // The right light starts with Direction -1, so its first sweep runs from -60°, mirroring the
      // left light's sweep from 60°.
      spotRight.Direction = -1;
    }

    public override void FadeInTransition(TimeSpan time)
    {
      spotLeft.FadeInTransition(time);
      spotRight.FadeInTransition(time);

      base.FadeInTransition(time);
    }

    public override void FadeOutTransition(TimeSpan time)
    {
      spotLeft.FadeOutTransition(time);
      spotRight.FadeOutTransition(time);

      base.FadeOutTransition(time);
    }

    #region interface

    /// <summary>
    /// The children load only when this widget's CanLoadContent is true.
    /// </summary>
    public override void LoadContent(ContentManager content)
    {
      if (this.CanLoadContent)
      {
        spotLeft.LoadContent(content);
        spotRight.LoadContent(content);
      }
    }

    public override void Update(GameTime gameTime)
    {
      if (Enabled)
      {
        spotLeft.Update(gameTime);
        spotRight.Update(gameTime);
      }

      base.Update(gameTime);
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      if (Enabled)
      {
        spotLeft.Draw(spriteBatch);
        spotRight.Draw(spriteBatch);
      }
    }

    #endregion
  }
}
