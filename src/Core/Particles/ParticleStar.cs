/*
 * Animates one star that flies outward from Center in the direction Angle, given in degrees,
 * slowing on each update, then fades out and disables itself. Start resets it. Each Update
 * advances the position along local X, rotates it about Center into drawPosition and runs a
 * two-phase state. Phase 0 counts elapsed time up to LifeTime; phase 1 drives a 400 ms
 * TimeBasedAnimation whose Position becomes the fade factor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using VALLALIN.Core.Animation;

namespace VALLALIN.Core.Particles
{
    public class ParticleStar
    {
        float fade = 1f;
        Vector2 position = Vector2.Zero;
        Vector2 drawPosition = Vector2.Zero;

        TimeSpan delta = TimeSpan.Zero;
        int state = -1;
        TimeBasedAnimation animation = new TimeBasedAnimation();


        float rot = 0f;

        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
        }

        public void Start()
        {
            position = Center;
            state = 0;
            enabled = true;
            delta = TimeSpan.Zero;
            // Start always sets Speed to 4, replacing any value assigned beforehand.
            Speed = 4f;
            rot = 0;
        }

        public void Draw(SpriteBatch batch)
        {
            batch.Draw(Texture, drawPosition, null, Color * fade, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                // Movement is applied per update, not per elapsed time, so the distance covered
                // depends on the frame rate.
                position.X += Speed;
                drawPosition = RotateVector2(position, MathHelper.ToRadians(Angle), Center);
                drawPosition = RotateVector2(drawPosition, rot, Center);

                // Speed drops by 0.1 per update from 4 to a floor of 2.3, reached after about 17
                // updates; the else branch clamps any float undershoot back to 2.3.
                if (Speed > 2.3f)
                {
                    Speed -= 0.1f;
                }
                else if (Speed < 2.3f)
                {
                    Speed = 2.3f;
                }
                switch (state)
                {
                    case 0:
                        delta += gameTime.ElapsedGameTime;
                        if (delta > LifeTime)
                        {
                            state = 1;
                            animation.Start(TimeSpan.FromMilliseconds(400), -1);
                        }
                        break;
                    case 1:
                        if (animation.Enabled)
                        {
                            animation.Update(gameTime);
                            if (!animation.Enabled)
                            {
                                state = -1;
                                enabled = false;
                            }
                            fade = animation.Position;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Rotates point about pivot by shifting to the pivot, applying the standard 2D rotation
        /// and shifting back; e.g. (10,0) about (0,0) by 90 degrees gives about (0,10).
        /// </summary>
        Vector2 RotateVector2(Vector2 point, float radians, Vector2 pivot)
        {
            float cosRadians = (float)Math.Cos(radians);
            float sinRadians = (float)Math.Sin(radians);

            Vector2 p = new Vector2();
            p.X = point.X - pivot.X;
            p.Y = point.Y - pivot.Y;

            return new Vector2()
            {
                X = p.X * cosRadians - p.Y * sinRadians + pivot.X,
                Y = p.X * sinRadians + p.Y * cosRadians + pivot.Y
            };
        }

        public Texture2D Texture;
        public Vector2 Center = Vector2.Zero;
        public float Angle;
        public float Speed = 2.3f;
        public TimeSpan LifeTime;
        public Color Color = Color.White;

        public bool BlendAdditive;
        public int Layer;
        public float Scale = 1f;
    }
}
