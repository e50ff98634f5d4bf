/*
 * Plays whole rounds through GameRun taps and frames to follow credits, bet, win meter and
 * highscore. A spin takes the stake and lands in the daily highscore, and a win stays on the meter
 * until it is collected. Too few credits block the start, a loss lowers the bet to what is left,
 * bet taps stop at the outer steps, and autoplay keeps spinning without offering the gamble.
 * GameRun.NextSpin fixes what the coming spin shows, so each test knows its outcome ahead of time.
 * One test only draws a reel once, and passes if drawing throws nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VALLALIN.Core.Logic;
using VALLALIN.GameScreens;
using VALLALIN.Objects;
using VALLALIN.Reels;
using Xunit;

namespace VALLALIN.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Tap positions on the button bar's row; Start and Collect share one position.
        /// </summary>
        const float BarY = 446, StartX = 757, CollectX = 757, AutostartX = 37, BetIncX = 530, BetDecX = 622;

        /// <summary>
        /// The optional callback is passed to GameRun to adjust the account before play.
        /// </summary>
        static GameRun Play(Action<PlayerAccount> account = null)
        {
            var run = new GameRun(account);
            run.Play();
            return run;
        }

        [Fact]
        public void ASpinTakesTheStakeAndGoesIntoTheDailyHighscore()
        {
            using (var run = Play())
            {
                var player = run.Player;
                int credits = player.Logic.PunkteKonto;
                int bet = player.Logic.Einsatz;

                // A losing spin, so the credits after the round are exactly the credits minus the
                // bet.
                GameRun.NextSpin((m, lines) => GameRun.Plain(m) && lines.WinCount == 0, bet);
                run.Tap(StartX, BarY);
                // The stake is taken at once on the tap, both in the logic and in the saved
                // account, while the reels are still running.
                Assert.Equal(credits - bet, player.Logic.PunkteKonto);
                Assert.Equal(credits - bet, PlayerAccount.Instance.Punktekonto);
                Assert.Equal(GameState.GameStarted, run.State);

                Assert.True(run.Until(() => run.State == GameState.Normal));
                // After the round, the new balance becomes the highscore and is stored as the
                // first entry of the saved list.
                Assert.Equal(credits - bet, PlayerAccount.Instance.Highscore);
                var saved = new HighscoreItems();
                saved.LoadFromIsolatedStorage("zennefen_vallalin_highscore");
                Assert.Equal(credits - bet, saved[0].Credits);
            }
        }

        [Fact]
        public void AWinGoesOnTheMeterAndCollectBooksIt()
        {
            using (var run = Play())
            {
                var player = run.Player;
                int credits = player.Logic.PunkteKonto;
                int bet = player.Logic.Einsatz;

                // A small plain win with WinType -1 stops the round in Choose, with the win on the
                // meter.
                GameRun.NextSpin((m, lines) => GameRun.Plain(m) && lines.WinCount > 0 && lines.WinCount <= 2 && lines.WinType == -1, bet);
                run.Tap(StartX, BarY);
                Assert.True(run.Until(() => run.State == GameState.Choose));
                int win = run.Reels.PayLines.TotalWin;
                Assert.True(win > 0);
                Assert.Equal(win, player.Logic.PunkteGewinn);

                // Collect moves the meter into the credits and clears it.
                run.Tap(CollectX, BarY);
                Assert.True(run.Until(() => run.State == GameState.Normal));
                Assert.Equal(0, player.Logic.PunkteGewinn);
                Assert.Equal(credits - bet + win, player.Logic.PunkteKonto);
            }
        }

        [Fact]
        public void AReelDrawsItsBlurWithTheWindowNearTheStripTop()
        {
            using (var run = new GameRun())
            {
                // There are no asserts: the test passes if a draw at spin position 40 throws
                // nothing.
                var reel = new VirtualReel(13, run.Reels, run.Reels.SlotLines[0].scatterAnimation);
                reel.SpinPosition = 40;
                var batch = new SpriteBatch(run.Game.GraphicsDevice);
                batch.Begin();
                reel.Draw(batch, new Rectangle(18, 144, 148, 384), true, Color.White, 64, false);
                batch.End();
            }
        }

        [Fact]
        public void WithoutCreditsForTheBetStartDoesNotSpin()
        {
            // 5 credits do not cover the bet, so the tap leaves the reels Ready and switches to
            // InsufficientFunds.
            using (var run = Play(account => account.Punktekonto = 5))
            {
                var player = run.Player;
                run.Tap(StartX, BarY);
                run.Frames(5);

                Assert.Equal(SlotMachineState.Ready, run.Reels.SlotState);
                Assert.Equal(5, player.Logic.PunkteKonto);
                Assert.Equal(GameState.InsufficientFunds, run.State);
            }
        }

        [Fact]
        public void ALosingRoundLowersTheBetToWhatTheCreditsCover()
        {
            using (var run = Play(account => account.Punktekonto = 50))
            {
                var player = run.Player;
                // With 50 credits and a bet of 40, the loss leaves 10. The bet then drops to 10,
                // the step those credits cover, so the next start still spins and takes the last
                // 10.
                GameRun.NextSpin((m, lines) => GameRun.Plain(m) && lines.WinCount == 0, 40);
                run.Tap(StartX, BarY);
                Assert.True(run.Until(() => run.State == GameState.Normal));
                Assert.Equal(10, player.Logic.PunkteKonto);
                Assert.Equal(10, player.Logic.Einsatz);

                run.Tap(StartX, BarY);
                Assert.Equal(GameState.GameStarted, run.State);
                Assert.Equal(0, player.Logic.PunkteKonto);
            }
        }

        [Fact]
        public void TheBetStaysWithinItsSteps()
        {
            using (var run = Play())
            {
                var player = run.Player;
                // Ten taps in each direction go past both ends. The bet stops at 200 and at 10,
                // and the lower value is saved into the account.
                for (int i = 0; i < 10; i++)
                    run.Tap(BetIncX, BarY);
                Assert.Equal(200, player.Logic.Einsatz);

                for (int i = 0; i < 10; i++)
                    run.Tap(BetDecX, BarY);
                Assert.Equal(10, player.Logic.Einsatz);
                Assert.Equal(10, PlayerAccount.Instance.Einsatz);
            }
        }

        [Fact]
        public void AutoplaySpinsOnByItselfAndNeverGambles()
        {
            using (var run = Play())
            {
                var player = run.Player;
                var reels = run.Reels;
                // The next spin is set to a small win, so autoplay meets a round that would
                // otherwise offer the gamble.
                GameRun.NextSpin((m, lines) => GameRun.Plain(m) && lines.WinCount > 0 && lines.WinCount <= 2 && lines.WinType == -1, player.Logic.Einsatz);

                run.Tap(AutostartX, BarY);
                Assert.True(reels.AutoStart);

                int spins = 0;
                bool chose = false;
                SlotMachineState last = reels.SlotState;
                // Counts each change into Spinning, not every frame spent in it, and records
                // whether Choose was ever reached. It stops once two spins have started.
                run.Until(() =>
                {
                    if (reels.SlotState == SlotMachineState.Spinning && last != SlotMachineState.Spinning)
                        spins++;
                    last = reels.SlotState;
                    chose |= run.State == GameState.Choose;
                    return spins == 2;
                }, 600);

                Assert.Equal(2, spins);
                Assert.False(chose);
                // With two stakes of 40 taken, the first spin's win has to keep credits plus meter
                // above 2500 less both stakes.
                Assert.True(player.Logic.PunkteKonto + player.Logic.PunkteGewinn > 2500 - 2 * 40);
            }
        }
    }
}
