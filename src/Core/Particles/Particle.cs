using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using VALLALIN.Core.Animation;

namespace VALLALIN.Core.Particles
{
    /// <summary>
    /// A textured particle with the life of a CoinParticle: it waits out its start delay, moves by
    /// Speed and Gravity each update while its colour and scale go from birth to death values over
    /// LifeTime, then fades out in 400 ms and is disabled, or starts again when Loop is set. It is
    /// drawn centred on its position into a begun batch.
    /// </summary>
    public class Particle
    {
        private TimeBasedAnimation animationLifeTime = new TimeBasedAnimation();
        private TimeBasedAnimation animationFade = new TimeBasedAnimation();

        private bool enabled;
        private int state;
        private Vector2 position;
        private Color color;
        private float scale = 1f;
        private TimeSpan delta;
        private TimeSpan delay;

        public Texture2D Texture;
        public TimeSpan LifeTime = TimeSpan.FromSeconds(1.0);
        public Vector2 Speed = Vector2.Zero;
        public float BirthScale = 1f;
        public float DeathScale = 1f;
        public Color BirthColor = Color.White;
        public Color DeathColor = Color.White;
        public Vector2 Position = Vector2.Zero;
        public float Gravity;
        public bool Loop;

        public bool Enabled
        {
            get { return enabled; }
        }

        public void StartAt(TimeSpan delay)
        {
            position = Position;
            this.delay = delay;
            delta = TimeSpan.Zero;
            color = BirthColor;
            scale = BirthScale;
            state = 0;
            animationLifeTime.Start(LifeTime, 1);
            animationFade.Start(TimeSpan.FromMilliseconds(400), 1);
            enabled = true;
        }

        public void Update(GameTime gameTime)
        {
            if (!enabled)
                return;

            if (delta < delay)
            {
                delta += gameTime.ElapsedGameTime;
                return;
            }

            animationFade.Update(gameTime);
            if (!animationFade.Enabled && state == 1)
            {
                if (Loop)
                    StartAt(delay);
                else
                    enabled = false;
                return;
            }

            animationLifeTime.Update(gameTime);
            position += Speed;
            position.Y -= Gravity;
            color = Color.Lerp(BirthColor, DeathColor, animationLifeTime.Position);
            scale = MathHelper.SmoothStep(BirthScale, DeathScale, animationLifeTime.Position);

            if (!animationLifeTime.Enabled && state == 0)
            {
                state = 1;
                animationFade.Start(TimeSpan.FromMilliseconds(400), -1);
            }
        }

        public void Draw(SpriteBatch batch, float opacity)
        {
            if (!enabled || delta < delay)
                return;

            Vector2 origin = new Vector2(Texture.Width, Texture.Height) / 2;
            batch.Draw(Texture, position, null, color * animationFade.Position * opacity, 0, origin, scale, SpriteEffects.None, 0);
        }
    }
}
