/*
 * Plays a whole free-game feature on the running game and checks where two feature reel animations
 * end. Before each spin, GameRun.NextSpin seeds the random generator; the test then taps fixed
 * screen points and runs frames until a GameState is reached. PunkteKonto is recorded when the
 * free games begin and compared at each stage. It must stay unchanged through the free games and
 * rise by the feature total exactly once, after the feature ends. The animation test needs no
 * window and compares final matrices exactly.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using VALLALIN.Core.Particles;
using VALLALIN.GameScreens;
using VALLALIN.Logic;
using VALLALIN.Objects;
using VALLALIN.Reels;
using Xunit;

namespace VALLALIN.Tests
{
    public class FeatureTests
    {
        /// <summary>
        /// Touch points of the start button on the bottom bar and of the button in the feature
        /// start dialog.
        /// </summary>
        const float BarY = 446, StartX = 757, DialogButtonX = 400, DialogButtonY = 194;

        [Fact]
        public void TwoScattersStartFreeGamesThatATowerExtendsAndWhoseTotalIsBookedOnce()
        {
            using (var run = new GameRun())
            {
                run.Play();
                var player = run.Player;
                var reels = run.Reels;

                // Mystery and tower results are excluded, so the two or more scatters alone decide
                // what this spin starts.
                GameRun.NextSpin((m, lines) => m.ScatterCount >= 2 && !m.HasMystery(false) && !m.WildFeature, player.Logic.Einsatz);
                run.Tap(StartX, BarY);
                Assert.True(run.Until(() => run.State == GameState.FeatureStartWait, 600));

                run.Tap(DialogButtonX, DialogButtonY);
                Assert.True(run.Until(() => reels.Feature && run.State == GameState.GameStarted, 300));
                int credits = player.Logic.PunkteKonto;
                // Once the first free game is running, FeatureCount is already one below
                // FeatureFreeGames. FreispieleTotal still counts all of them.
                Assert.Equal(PlayerLogic.FeatureFreeGames - 1, reels.FeatureCount);
                Assert.Equal(PlayerLogic.FeatureFreeGames, player.Logic.FreispieleTotal);

                // The next free game shows the tower trigger: one free game more.
                Assert.True(run.Until(() => run.State == GameState.Normal, 600));
                // feature is true, so the matrix is generated the way a free game generates it. No
                // tap follows, because free games start on their own.
                GameRun.NextSpin((m, lines) => m.WildFeature && !m.HasMystery(true), player.Logic.Einsatz, true);
                Assert.True(run.Until(() => run.State == GameState.GameStarted));
                // A free game does not take the bet, so PunkteKonto is unchanged.
                Assert.Equal(credits, player.Logic.PunkteKonto);
                Assert.Equal(PlayerLogic.FeatureFreeGames - 2, reels.FeatureCount);

                // The tower adds one game: FeatureCount climbs back from FeatureFreeGames - 2 to
                // FeatureFreeGames - 1, and the total becomes FeatureFreeGames + 1.
                Assert.True(run.Until(() => reels.FeatureCount == PlayerLogic.FeatureFreeGames - 1, 300));
                Assert.Equal(PlayerLogic.FeatureFreeGames + 1, player.Logic.FreispieleTotal);

                // Make this free game the last one.
                reels.FeatureCount = 0;
                Assert.True(run.Until(() => run.State == GameState.FeatureEnd, 600));
                // At FeatureEnd the feature total sits in PunkteGewinn and has not yet reached
                // PunkteKonto.
                int total = player.Logic.PunkteGewinn;
                Assert.Equal(credits, player.Logic.PunkteKonto);

                Assert.True(run.Until(() => run.State == GameState.Normal, 600));
                run.Frames(30);
                Assert.False(reels.Feature);
                // Back in Normal state, the total has been added once: credits + total.
                Assert.Equal(credits + total, player.Logic.PunkteKonto);
                Assert.Equal(0, player.Logic.Freispiele);

                // The next feature loads the start dialog again; one press of its button starts
                // the touch stars once.
                GameRun.NextSpin((m, lines) => m.ScatterCount >= 2 && !m.HasMystery(false) && !m.WildFeature, player.Logic.Einsatz);
                run.Tap(StartX, BarY);
                Assert.True(run.Until(() => run.State == GameState.FeatureStartWait, 600));
                run.Tap(DialogButtonX, DialogButtonY);
                // The particle and star systems are private, so they are read by reflection. After
                // one button press the list holds 12 stars; a second start would change that
                // count.
                var stars = GameRun.Field<ParticleStarSystem>(GameRun.Field<object>(run.Screen, "particles"), "stars");
                Assert.Equal(12, GameRun.Field<List<ParticleStar>>(stars, "particles").Count);
            }
        }

        [Fact]
        public void TheReelTurnEndsWhereTheReturnStartsAndTheReelStartEndsFlat()
        {
            // Every Update advances 20 ms.
            var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(20));
            // Both animations must end on this matrix: a mirror on Y and a uniform scale of
            // 0.5178.
            Matrix flat = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) * Matrix.CreateScale(0.5178F);

            var turn = new FeatureReelRotationAnimation();
            turn.Start();
            // The turn animation runs until it switches itself off by clearing Enabled.
            while (turn.Enabled)
                turn.Update(frame);
            // Matrix equality compares each component exactly, so the last frame must land exactly
            // on the return animation's start translation.
            Assert.Equal(flat * Matrix.CreateTranslation(0, -20, -190), turn.Matrix);

            var start = new FeatureReelStartAnimation();
            start.Start(-1);
            // 100 frames of 20 ms give the start animation two seconds to finish and settle flat.
            for (int i = 0; i < 100; i++)
                start.Update(frame);
            Assert.Equal(flat, start.Matrix);
        }
    }
}
