/*
 * A widget that rains star particles in batches. Start adds 60 particles and starts a 500 ms
 * emitter; with AutoEmit on, each expiry adds 60 more and restarts the emitter at 2500 ms. When
 * AutoEmit is on and the emitter is idle, enabled follows whether any particles remain. With
 * AutoEmit off, no batch is added after Start. BatchDraw chooses whether Draw opens and closes the
 * sprite batch itself or uses one the caller has begun.
 */
using VALLALIN.Core.Animation;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.RNG;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Widgets;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace VALLALIN.Core.Particles
{
	public class WinStarRainParticleEffects : Widget
	{
		private bool enabled;

		private List<Particle> items = new List<Particle>();

		private TimeBasedAnimation emitter = new TimeBasedAnimation();

		private Texture2D textureParticle;

		public int MaxEmitter = 60;

		public bool BatchDraw;

		public bool AutoEmit = true;

		public WinStarRainParticleEffects(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{

		}

		public void Add(Microsoft.Xna.Framework.Color color)
		{
			Particle coin = new Particle();
			coin.Texture = textureParticle;
			coin.BirthColor = color;
			coin.DeathColor = color;
			// The left particle's scale comes from GetNumberRange(40, 90) / 100 and the right
			// one's from (40, 80). Gravity values of -12 and -9 move them down 12 and 9 units per
			// Update.
			coin.BirthScale = RNG.CasinoRNG.GetNumberRange(40, 90) / 100f;
			coin.DeathScale = coin.BirthScale;
			coin.Gravity = -12;
			coin.Speed = new Microsoft.Xna.Framework.Vector2(0, RNG.CasinoRNG.GetNumberRange(0, 1));
			coin.LifeTime = TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(4000, 9000));
			coin.Loop = false;
			coin.Position = new Microsoft.Xna.Framework.Vector2(RNG.CasinoRNG.GetNumberRange(-10, 400), RNG.CasinoRNG.GetNumberRange(-500, -100));
			coin.StartAt(TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(0, 1800)));

			items.Add(coin);

			coin = new Particle();
			coin.Texture = textureParticle;
			coin.BirthColor = color;
			coin.DeathColor = color;
			coin.BirthScale = RNG.CasinoRNG.GetNumberRange(40, 80) / 100f;
			coin.DeathScale = coin.BirthScale;
			coin.Gravity = -9;
			coin.Speed = new Microsoft.Xna.Framework.Vector2(0, RNG.CasinoRNG.GetNumberRange(0, 1));
			coin.LifeTime = TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(4000, 9000));
			coin.Loop = false;
			coin.Position = new Microsoft.Xna.Framework.Vector2(RNG.CasinoRNG.GetNumberRange(400, 800), RNG.CasinoRNG.GetNumberRange(-500, -100));
			coin.StartAt(TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(0, 1800)));

			items.Add(coin);
		}

		protected void AddParticles()
		{
			// 30 calls of Add create 60 particles per batch.
			for (int i = 0; i < 30; i++)
			{
				Add(Microsoft.Xna.Framework.Color.White);
			}
		}

		public void Start()
		{

			AddParticles();
			emitter.Start(TimeSpan.FromMilliseconds(500), 1);
			enabled = items.Count > 0;
		}

		public void Stop()
		{
			enabled = false;
			items.Clear();
		}

		public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
		{
			textureParticle = content.Load<Texture2D>("Textures/Win/starlight");

			base.LoadContent(content);
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (enabled)
			{
				// A fresh list on each Update. Finished particles are removed after the loop, so
				// the loop's indexes stay valid.
				List<Particle> deleteList = new List<Particle>();

				for (int i = 0; i < items.Count; i++)
				{
					items[i].Update(gameTime);

					if (!items[i].Enabled && !items[i].Loop)
					{
						deleteList.Add(items[i]);
					}
				}

				for (int i = 0; i < deleteList.Count; i++)
				{
					items.Remove(deleteList[i]);
				}

				if (AutoEmit)
				{
					if (emitter.Enabled)
					{
						emitter.Update(gameTime);

						if (!emitter.Enabled)
						{
							AddParticles();
							emitter.Start(TimeSpan.FromMilliseconds(2500), 1);
						}
					}
					else
					{
						// Reached only while the emitter is not running; the widget switches
						// itself off once the list is empty.
						enabled = items.Count > 0;
					}
				}
			}
			base.Update(gameTime);
		}

		public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch batch)
		{
			if (enabled)
			{
				if (BatchDraw)
				{
					SpriteBatchExtension.Begin(batch);
				}

				try
				{
					for (int i = 0; i < items.Count; i++)
					{
						items[i].Draw(batch, transitionPosition);
					}
				}
				finally
				{
					// End runs only when this method began the batch, matching the Begin above.
					if (BatchDraw)
					{
						batch.End();
					}
				}
			}
		}

		public void DrawEx(SpriteBatch batch, DepthStencilState state)
		{
			if (enabled)
			{
				// Immediate, additive batch with the caller's depth-stencil state, always ended in
				// finally.
				SpriteBatchExtension.Begin(batch, SpriteSortMode.Immediate, BlendState.Additive, (SamplerState)null, state, (RasterizerState)null);

				try
				{
					for (int i = 0; i < items.Count; i++)
					{
						items[i].Draw(batch, transitionPosition);
					}
				}
				finally
				{
					batch.End();
				}
			}
		}

		protected override void DoAfterOutTransition()
		{
			Stop();

			base.DoAfterOutTransition();
		}
	}
}
