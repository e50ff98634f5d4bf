/*
 * A single coin sprite that waits out a delay, then moves and tints over LifeTime, fades out over
 * 400 ms and disables itself or, with Loop, restarts. Public fields must be set before StartAt,
 * which copies them into the private working state that Update and Draw use.
 */
using VALLALIN.Core.Animation;
using VALLALIN.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using System;

namespace VALLALIN.Core.Particles
{
	public class CoinParticle
	{
		private float scale = 1f;

		private bool enabled;

		private TimeBasedAnimation animationLifeTime = new TimeBasedAnimation();

		private TimeBasedAnimation animationFade = new TimeBasedAnimation();

		private Color color;

		private Vector2 position;

		/// <summary>
		/// 0 while the lifetime runs, 1 after the reverse fade has started; both transitions in
		/// Update test it.
		/// </summary>
		private int state;

		private float fade;

		private TimeSpan delta;

		private TimeSpan delay;

		private SymbolMovieAnimation animation = new SymbolMovieAnimation("", 19, 12);

		private SpriteSheet sheet;

		public TimeSpan LifeTime = TimeSpan.FromSeconds(1.0);

		public Vector2 Speed = Vector2.Zero;

		public float BirthScale = 1f;

		public float DeathScale = 1f;

		public Color BirthColor = Color.Yellow;

		public Color DeathColor = Color.Red;

		public Vector2 Position = Vector2.Zero;

		public float Gravity;

		public float Rotation;

		public bool Loop;

		public SpriteSheet Sheet
		{
			get
			{
				return sheet;
			}
			set
			{
				sheet = value;
				animation.sheet = value;
				// Each coin starts on a random frame of the shared sheet, so coins created
				// together are not in step.
				animation.StartIndex = RNG.CasinoRNG.GetNumberRange(0, 18);
				animation.Enabled = true;
			}
		}

		public bool Enabled => enabled;

		public void StartAt(TimeSpan time)
		{
			position = Position;
			delay = time;
			delta = TimeSpan.Zero;
			color = BirthColor;
			scale = BirthScale;
			fade = 0f;
			state = 0;
			animationLifeTime.Start(LifeTime, 1);
			animationFade.Start(TimeSpan.FromMilliseconds(400.0), 1);
			enabled = true;
		}

		public void Update(GameTime gameTime)
		{
			if (enabled)
			{
				animation.Scale = scale;
				animation.Rotation = Rotation;
				// Only elapsed time is counted during the delay; the call on which delta reaches
				// delay still returns, so motion begins on the next Update.
				if (delta < delay)
				{
					delta += gameTime.ElapsedGameTime;
					return;
				}
				animation.Update(gameTime);
				animationFade.Update(gameTime);
				fade = animationFade.Position;
				// While the reverse fade is still running in state 1, this test fails and the else
				// branch keeps moving the coin during the fade-out.
				if (!animationFade.Enabled && state == 1)
				{
					if (!Loop)
					{
						enabled = false;
						return;
					}
					StartAt(delay);
				}
				else
				{
					animationLifeTime.Update(gameTime);
					// Steps are fixed per Update call, not scaled by elapsed time; a Gravity of
					// -10 adds 10 to Y each call.
					position += Speed;
					position.Y -= Gravity;
					if (BirthColor != DeathColor)
					{
						color = Color.Lerp(BirthColor, DeathColor, animationLifeTime.Position);
					}
					if (BirthScale != DeathScale)
					{
						scale = MathHelper.SmoothStep(BirthScale, DeathScale, animationLifeTime.Position);
					}
					if (!animationLifeTime.Enabled && state == 0)
					{
						state = 1;
						animationFade.Start(TimeSpan.FromMilliseconds(400.0), -1);
					}
				}
			}
		}

		public void Draw(SpriteBatch batch, float opacity)
		{
			if (enabled)
			{
				// Multiplying by fade and the caller's opacity scales every channel, so a fade of
				// 0 draws nothing visible.
				animation.Color = color * fade * opacity;
				animation.Draw(batch, position, false);
			}
		}
	}
}
