/*
 * Keeps a list of star particle systems that grows by one burst per burstTime while running and
 * loses each burst once it reports itself disabled. The star texture is loaded either with the
 * widget's content or, with LoadOnDemand, on the first StartAnimation from the manager's card game
 * win content; StopAnimation then drops it so the next start loads it again. Draw renders every
 * live burst in one additive batch.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Particles;
using VALLALIN.Core.RNG;
using VALLALIN.Core.Timer;
using VALLALIN.Core.Widgets;

namespace VALLALIN.Core.GameObjects
{
    /// <summary>
    /// Fireworks over the won card game: a star burst in a random colour at a random place every
    /// 300 ms until stopped. With LoadOnDemand the star texture is loaded only when they start, from
    /// the card game's win content, which is unloaded after the game.
    /// </summary>
    internal class FireWorksAnimationList : Widget
    {
        private static readonly TimeSpan burstTime = TimeSpan.FromMilliseconds(300);
        private static readonly Color[] colors = { Color.Gold, Color.OrangeRed, Color.DeepSkyBlue, Color.LawnGreen, Color.Violet };

        /// <summary>
        /// Bursts still playing; Update removes finished ones after updating all of them.
        /// </summary>
        private List<ParticleStarSystem> bursts = new List<ParticleStarSystem>();
        private SimpleTimer next = new SimpleTimer();
        private Texture2D texture;
        private bool running;

        public bool LoadOnDemand { get; set; }

        public FireWorksAnimationList(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public override void LoadContent(ContentManager content)
        {
            if (!LoadOnDemand)
                texture = content.Load<Texture2D>("Textures/particleStar");
        }

        public void StartAnimation()
        {
            if (texture == null)
                texture = manager.ContentByName("core_cardgame_win").Load<Texture2D>("Textures/particleStar");

            running = true;
            // A zero duration leaves the timer enabled until the next Update, which ends it, so
            // the first burst comes on the first frame.
            next.Start(TimeSpan.Zero);
            Visible = true;
        }

        public void StopAnimation()
        {
            running = false;
            // Clearing the list means a restart begins with an empty sky.
            bursts.Clear();
            Visible = false;
            if (LoadOnDemand)
                texture = null;
        }

        public override void Update(GameTime gameTime)
        {
            if (running)
            {
                next.Update(gameTime);
                if (!next.Enabled)
                {
                    ParticleStarSystem burst = new ParticleStarSystem();
                    // Colour and position are drawn at random for each burst.
                    burst.ParticleColor = colors[CasinoRNG.GetNumberRange(0, colors.Length)];
                    burst.Start(new Vector2(CasinoRNG.GetNumberRange(100, 700), CasinoRNG.GetNumberRange(60, 300)), texture, 16, 0);
                    bursts.Add(burst);
                    next.Start(burstTime);
                }

                foreach (ParticleStarSystem burst in bursts)
                    burst.Update(gameTime);
                // Finished bursts are removed after the loop, since removing from the list while
                // enumerating it would throw.
                bursts.RemoveAll(b => !b.Enabled);
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Additive blending brightens overlapping stars.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            try
            {
                foreach (ParticleStarSystem burst in bursts)
                    burst.Draw(spriteBatch);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
