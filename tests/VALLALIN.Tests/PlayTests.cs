using System;
using VALLALIN.Core.Logic;
using VALLALIN.GameScreens;
using VALLALIN.Objects;
using VALLALIN.Reels;
using Xunit;

namespace VALLALIN.Tests
{
    public class PlayTests
    {
        const float BarY = 446, StartX = 757, CollectX = 757, AutostartX = 37, BetIncX = 530, BetDecX = 622;

        static GameRun Play(Action<PlayerAccount> account = null)
        {
            var run = new GameRun(account);
            run.Tap(400, 235);
            Assert.True(run.Until(() => !run.Menu.Visible));
            return run;
        }

        static Player PlayerOf(GameRun run) { return GameRun.Field<Player>(run.Screen, "player"); }

        static Slotmachine ReelsOf(GameRun run) { return GameRun.Field<Slotmachine>(run.Screen, "slotmachine"); }

        static GameState StateOf(GameRun run) { return GameRun.Field<GameState>(run.Screen, "state"); }

        [Fact]
        public void ASpinTakesTheStakeAndGoesIntoTheDailyHighscore()
        {
            using (var run = Play())
            {
                var player = PlayerOf(run);
                int credits = player.Logic.PunkteKonto;
                int bet = player.Logic.Einsatz;

                GameRun.NextSpin((m, lines) => GameRun.Plain(m) && lines.WinCount == 0, bet);
                run.Tap(StartX, BarY);
                Assert.Equal(credits - bet, player.Logic.PunkteKonto);
                Assert.Equal(credits - bet, PlayerAccount.Instance.Punktekonto);
                Assert.Equal(GameState.GameStarted, StateOf(run));

                Assert.True(run.Until(() => StateOf(run) == GameState.Normal));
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
                var player = PlayerOf(run);
                int credits = player.Logic.PunkteKonto;
                int bet = player.Logic.Einsatz;

                GameRun.NextSpin((m, lines) => GameRun.Plain(m) && lines.WinCount > 0 && lines.WinCount <= 2 && lines.WinType == -1, bet);
                run.Tap(StartX, BarY);
                Assert.True(run.Until(() => StateOf(run) == GameState.Choose));
                int win = ReelsOf(run).PayLines.TotalWin;
                Assert.True(win > 0);
                Assert.Equal(win, player.Logic.PunkteGewinn);

                run.Tap(CollectX, BarY);
                Assert.True(run.Until(() => StateOf(run) == GameState.Normal));
                Assert.Equal(0, player.Logic.PunkteGewinn);
                Assert.Equal(credits - bet + win, player.Logic.PunkteKonto);
            }
        }

        [Fact]
        public void WithoutCreditsForTheBetStartDoesNotSpin()
        {
            using (var run = Play(account => account.Punktekonto = 5))
            {
                var player = PlayerOf(run);
                run.Tap(StartX, BarY);
                run.Frames(5);

                Assert.Equal(SlotMachineState.Ready, ReelsOf(run).SlotState);
                Assert.Equal(5, player.Logic.PunkteKonto);
                Assert.Equal(GameState.InsufficientFunds, StateOf(run));
            }
        }

        [Fact]
        public void TheBetStaysWithinItsSteps()
        {
            using (var run = Play())
            {
                var player = PlayerOf(run);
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
                var player = PlayerOf(run);
                var reels = ReelsOf(run);
                GameRun.NextSpin((m, lines) => GameRun.Plain(m) && lines.WinCount > 0 && lines.WinCount <= 2 && lines.WinType == -1, player.Logic.Einsatz);

                run.Tap(AutostartX, BarY);
                Assert.True(reels.AutoStart);

                int spins = 0;
                bool chose = false;
                SlotMachineState last = reels.SlotState;
                run.Until(() =>
                {
                    if (reels.SlotState == SlotMachineState.Spinning && last != SlotMachineState.Spinning)
                        spins++;
                    last = reels.SlotState;
                    chose |= StateOf(run) == GameState.Choose;
                    return spins == 2;
                }, 600);

                Assert.Equal(2, spins);
                Assert.False(chose);
                Assert.True(player.Logic.PunkteKonto + player.Logic.PunkteGewinn > 2500 - 2 * 40);
            }
        }
    }
}
