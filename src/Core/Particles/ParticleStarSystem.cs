/*
 * Spawns a ring of ParticleStar objects evenly spaced around a center, then updates, draws and
 * discards them until none are left. Both Start overloads copy ParticleColor,
 * ParticleBlendAdditive, ParticleLayer and Scale into each new star, so those fields must be set
 * before Start. A delay, counted in Update calls, holds the burst back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace VALLALIN.Core.Particles
{
    public class ParticleStarSystem
    {
        private List<ParticleStar> particles = new List<ParticleStar>();

        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
        }

        int delay = 0;

        public void Start(Vector2 center, Texture2D texture, int count, int delay)
        {
            // Angles run inc, 2·inc and so on up to 360; count 4 gives 90, 180, 270 and 360.
            float inc = 360f / count;

            float angle = inc;

            this.delay = delay;
            for (int i = 0; i < count; i++)
            {
                // This overload fixes the lifetime at 560 ms and the speed at 2.3.
                AddParticle(texture, center, angle, TimeSpan.FromMilliseconds(560), 2.3f);
                angle += inc;
            }

            enabled = true;
        }

        public void Start(Vector2 center, Texture2D texture, int count, int delay, TimeSpan lifeTime, float speed)
        {
            float inc = 360f / count;

            float angle = inc;

            this.delay = delay;
            for (int i = 0; i < count; i++)
            {
                AddParticle(texture, center, angle, lifeTime, speed);
                angle += inc;
            }

            enabled = true;
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                // delay counts down by one per Update, and nothing moves while it is positive.
                if (delay > 0)
                {
                    delay--;
                    return;
                }

                // Finished stars are collected first and removed after the loop, so the list is
                // not changed while it is being indexed.
                List<ParticleStar> toRemove = new List<ParticleStar>();

                for (int i = 0; i < particles.Count; i++)
                {
                    if (particles[i].Enabled)
                    {
                        particles[i].Update(gameTime);

                        if (!particles[i].Enabled)
                        {
                            toRemove.Add(particles[i]);
                        }
                    }
                }

                for (int i = 0; i < toRemove.Count; i++)
                {
                    particles.Remove(toRemove[i]);
                }

                // The system turns itself off once every star is gone; Start adds to the list
                // rather than replacing it.
                enabled = particles.Count > 0;
            }
        }

        public void Draw(SpriteBatch batch)
        {
            if (enabled)
            {
                if (delay > 0)
                {
                    return;
                }
                else if (delay == 0)
                {
                    // When delay has reached 0, this Draw sets it to -1 and skips the frame, so
                    // drawing begins one frame after the stars start moving. A Start with delay 0
                    // skips its first Draw the same way.
                    delay = -1;
                    return;
                }

                for (int i = 0; i < particles.Count; i++)
                {
                    if (particles[i].Enabled)
                    {
                        particles[i].Draw(batch);
                    }
                }
            }
        }

        protected void AddParticle(Texture2D texture, Vector2 center, float angle, TimeSpan lifeTime, float speed)
        {
            ParticleStar star = new ParticleStar();

            star.Texture = texture;
            star.Center = center;
            star.Angle = angle;
            star.LifeTime = lifeTime;
            star.Color = ParticleColor;
            star.BlendAdditive = ParticleBlendAdditive;
            star.Layer = ParticleLayer;
            star.Scale = Scale;
            star.Speed = speed;
            star.Start();

            particles.Add(star);
        }

        public Color ParticleColor = Color.White;
        public bool ParticleBlendAdditive;
        public int ParticleLayer;
        public float Scale = 1f;
    }
}
