/*
 * A widget that sparkles star particles over a rectangle offset from EmitterPosition for a given
 * time. Start arms the duration timer and a 50 ms emitter and emits at once. While the duration
 * runs, Update emits eight more each time the emitter runs out. enabled stays true afterwards, so
 * the remaining particles still update, are removed when finished and draw at full opacity.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using VALLALIN.Core.Widgets;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Timer;
using VALLALIN.Core.RNG;

namespace VALLALIN.Core.Particles
{
	public class DialogParticleEffects : Widget
	{
		List<Particle> items = new List<Particle>();
		List<Particle> deleteList = new List<Particle>();

		SimpleTimer duration = new SimpleTimer();
		SimpleTimer emitter = new SimpleTimer();

		Texture2D texture;

		public Vector2 EmitterPosition;

		bool enabled;

		public DialogParticleEffects(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}

		public override void LoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>("Textures/particleStar");
		}
		
		public override void UnLoadContent()
		{
			items.Clear();
			texture = null;
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (enabled)
			{
				for (int i = 0; i < items.Count; i++)
				{
					items[i].Draw(spriteBatch, 1f);
				}
			}
		}

		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				for (int i = 0; i < items.Count; i++)
				{
					items[i].Update(gameTime);

					if (!items[i].Enabled)
					{
						deleteList.Add(items[i]);
					}
				}

				for (int i = 0; i < deleteList.Count; i++)
				{
					items.Remove(deleteList[i]);
				}
				deleteList.Clear();

				duration.Update(gameTime);

				// The duration is updated first, so no burst is emitted on the call on which it
				// ends.
				if (duration.Enabled)
				{
					emitter.Update(gameTime);

					if (!emitter.Enabled)
					{
						emitter.Start(TimeSpan.FromMilliseconds(50));
						Emitt();
					}
				}
			}
		}

		public void Start(TimeSpan duration)
		{
			this.duration.Start(duration);
			emitter.Start(TimeSpan.FromMilliseconds(50));
			Emitt();
			enabled = true;
		}

		protected void Emitt()
		{
			for(int i = 0; i < 8; i++)
			{
				Particle particle = new Particle();

				particle.Texture = texture;
				particle.BirthColor = Color.White;
				particle.DeathColor = Color.White;
				particle.BirthScale = CasinoRNG.GetNumberRange(60, 80) / 100f;
				particle.DeathScale = particle.BirthScale;
				// X ranges from 15 to 518 and Y from 15 to 195 relative to EmitterPosition; for
				// example, (100, 50) plus (200, 30) places a particle at (300, 80).
				particle.Position = EmitterPosition + new Vector2(CasinoRNG.GetNumberRange(15, 518), CasinoRNG.GetNumberRange(15, 195));
				// Lifetimes of 150 to 250 ms after a 10 to 70 ms delay keep each burst brief.
				particle.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(150, 250));
				particle.StartAt(TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(10, 70)));

				items.Add(particle);
			}
		}
	}
}
