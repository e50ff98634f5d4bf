/*
 * A widget that rains coins in batches. Start adds a batch and starts a 500 ms emitter, and each
 * time that emitter finishes, Update adds another batch and restarts it at 2500 ms, so batches
 * continue until Stop clears the list. LoadContent must run before Start because Add hands the
 * loaded sheet to every coin. Draw and DrawEx pass transitionPosition as opacity.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using VALLALIN.Core.Widgets;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Animation;
using SpriteSheetRuntime;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Objects;

namespace VALLALIN.Core.Particles
{
	public class CoinRainParticleEffects : Widget
	{
		private bool enabled;
		
		private Color color;

		private List<CoinParticle> items = new List<CoinParticle>();

		private TimeBasedAnimation emitter = new TimeBasedAnimation();

		public int MaxEmitter = 60;

		public bool AutoEmit;

		private SpriteSheet sheet;

		public volatile bool IsLoading;

		public CoinRainParticleEffects(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{

		}

		/// <summary>
		/// Creates two coins, one with X from -10 in the left half and one from 400 in the right,
		/// both with Y between -500 and -100, a start delay of up to 1800 ms and a lifetime of 4 to
		/// 9 s. Scale is a percentage, so 45 becomes 0.45, and setting DeathScale to the same value
		/// keeps it constant.
		/// </summary>
		public void Add(Color color)
		{
			this.color = color;

			CoinParticle coin = new CoinParticle();
			coin.Sheet = sheet;
			coin.BirthColor = color;
			coin.DeathColor = color;
			coin.BirthScale = RNG.CasinoRNG.GetNumberRange(30, 70) / 100f;
			coin.DeathScale = coin.BirthScale;
			// Gravity is subtracted from Y, so this coin moves down 10 units per Update and the
			// second one 9.
			coin.Gravity = -10;
			coin.Rotation = MathHelper.ToRadians(RNG.CasinoRNG.GetNumberRange(-90, 90));
			coin.Speed = new Vector2(0, RNG.CasinoRNG.GetNumberRange(0, 1));
			coin.LifeTime = TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(4000, 9000));
			coin.Loop = false;
			coin.Position = new Vector2(RNG.CasinoRNG.GetNumberRange(-10, 400), RNG.CasinoRNG.GetNumberRange(-500, -100));
			coin.StartAt(TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(0 , 1800)));

			items.Add(coin);

			coin = new CoinParticle();
			coin.Sheet = sheet;
			coin.BirthColor = color;
			coin.DeathColor = color;
			coin.BirthScale = RNG.CasinoRNG.GetNumberRange(30, 70) / 100f;
			coin.DeathScale = coin.BirthScale;
			coin.Gravity = -9;
			coin.Rotation = MathHelper.ToRadians(RNG.CasinoRNG.GetNumberRange(-90, 90));
			coin.Speed = new Vector2(0, RNG.CasinoRNG.GetNumberRange(0, 1));
			coin.LifeTime = TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(4000, 9000));
			coin.Loop = false;
			coin.Position = new Vector2(RNG.CasinoRNG.GetNumberRange(400, 800), RNG.CasinoRNG.GetNumberRange(-500, -100));
			coin.StartAt(TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(0, 1800)));

			items.Add(coin);
		}

		protected void AddParticles()
		{
			// Ten calls give 20 coins per batch.
			for (int i = 0; i < 10; i++)
			{
				Add(Color.White);
			}
		}

		public void Start()
		{
			AddParticles();
			emitter.Start(TimeSpan.FromMilliseconds(500), 1);
			// Stays false if no coins were added.
			enabled = items.Count > 0;
		}

		public void Stop()
		{
			enabled = false;
			items.Clear();
		}

		public override void LoadContent(ContentManager content)
		{
			sheet = content.Load<SpriteSheet>("SlotAnimation/animation_coin");

			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			items.Clear();

			sheet = null;

			base.UnLoadContent();
		}

		List<CoinParticle> deleteList = new List<CoinParticle>();

		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				for (int i = 0; i < items.Count; i++)
				{
					items[i].Update(gameTime);

					// Finished coins are collected and removed after the loop, so the loop's
					// indexes are not shifted while it runs.
					if (!items[i].Enabled && !items[i].Loop)
					{
						deleteList.Add(items[i]);
					}
				}

				for (int i = 0; i < deleteList.Count; i++)
				{
					items.Remove(deleteList[i]);
				}

				if (emitter.Enabled)
				{
					emitter.Update(gameTime);

					if (!emitter.Enabled)
					{
						AddParticles();
						// Restarting right after expiry keeps the emitter running, so a new batch
						// follows every 2500 ms. Update never clears enabled; only Stop does.
						emitter.Start(TimeSpan.FromMilliseconds(2500), 1);
					}
				}

				deleteList.Clear();
			}
			base.Update(gameTime);
		}

		/// <summary>
		/// Draws into a batch the caller has already begun.
		/// </summary>
		public override void Draw(SpriteBatch batch)
		{
			if (enabled)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].Enabled)
					{
						items[i].Draw(batch, transitionPosition);
					}
				}
			}
		}

		public void DrawEx(SpriteBatch batch, DepthStencilState state)
		{
			if (enabled)
			{
				// Opens its own immediate, additive batch with the caller's depth-stencil state.
				// The finally block ends it even if a coin's Draw throws.
				SpriteBatchExtension.Begin(batch, SpriteSortMode.Immediate, BlendState.Additive, (SamplerState)null, state, (RasterizerState)null);

				try
				{
					for (int i = 0; i < items.Count; i++)
					{
						if (items[i].Enabled)
						{
							items[i].Draw(batch, transitionPosition);
						}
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
