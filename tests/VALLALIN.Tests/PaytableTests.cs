/*
 * Taps the bar buttons through GameRun to check the paytable: the pays shown follow the current
 * bet, win-line highlights still work after being hidden and shown again, and the rules text
 * carries the gamble limit and the minimum bet. Private fields of the screen and reels are read
 * through GameRun.Field.
 */
using System.Collections.Generic;
using VALLALIN.Core.UI;
using VALLALIN.GameScreens;
using VALLALIN.Logic;
using VALLALIN.Objects;
using VALLALIN.Reels;
using VALLALIN.UI.Menu;
using Xunit;

namespace VALLALIN.Tests
{
    public class PaytableTests
    {
        /// <summary>
        /// Tap positions in screen coordinates, all on the button bar's row.
        /// </summary>
        const float BarY = 446, PaytableX = 114, MoreInfoX = 681, BetIncX = 530, StartX = 757;

        static GameRun Play()
        {
            var run = new GameRun();
            run.Play();
            return run;
        }

        static ScoreText Pay(GameRun run, SlotSymbol symbol, int count)
        {
            var pays = GameRun.Field<Dictionary<SlotSymbol, ScoreText[]>>(run.Screen, "pays");
            // Each symbol's ScoreText entries run from five of a kind down, so the index is 5 -
            // count: five of a kind is at 0 and three at 2.
            return pays[symbol][5 - count];
        }

        [Fact]
        public void ThePaysShownFollowTheBet()
        {
            using (var run = Play())
            {
                run.Tap(PaytableX, BarY);
                Assert.True(run.Until(() => run.State == GameState.PayTable));
                Assert.True(Pay(run, SlotSymbol.Cap, 5).Visible);
                // The bet here starts at 40, and one tap on bet-increase makes it 60.
                Assert.Equal(PARS.Pay(SlotSymbol.Cap, 5, 40), Pay(run, SlotSymbol.Cap, 5).Value);
                Assert.Equal(PARS.Pay(SlotSymbol.Nine, 3, 40), Pay(run, SlotSymbol.Nine, 3).Value);

                // A second tap on the paytable button closes it at once, with no waiting.
                run.Tap(PaytableX, BarY);
                Assert.Equal(GameState.Normal, run.State);
                Assert.False(Pay(run, SlotSymbol.Cap, 5).Visible);

                run.Tap(BetIncX, BarY);
                run.Tap(PaytableX, BarY);
                Assert.True(run.Until(() => run.State == GameState.PayTable));
                Assert.Equal(PARS.Pay(SlotSymbol.Cap, 5, 60), Pay(run, SlotSymbol.Cap, 5).Value);
                Assert.Equal(PARS.Pay(SlotSymbol.Nine, 3, 60), Pay(run, SlotSymbol.Nine, 3).Value);
            }
        }

        [Fact]
        public void WinLinesHiddenAndShownAgainWithNoWinStillAnimateTheNextWin()
        {
            using (var run = Play())
            {
                var winLines = GameRun.Field<WinLines>(run.Reels, "winLines");
                // Hiding and showing the lines with no win on screen must not stop them from
                // animating later.
                winLines.Show(false);
                winLines.Show(true);
                run.Frames(90);

                // A plain spin with one or two winning lines and WinType -1 at the current bet, so
                // the round stops in Choose.
                GameRun.NextSpin((m, lines) => GameRun.Plain(m) && lines.WinCount > 0 && lines.WinCount <= 2 && lines.WinType == -1, run.Player.Logic.Einsatz);
                run.Tap(StartX, BarY);
                Assert.True(run.Until(() => run.State == GameState.Choose));
                Assert.Contains(GameRun.Field<List<WinLine>>(winLines, "items"), line => line.Visible);
            }
        }

        [Fact]
        public void TheRulesCarryTheGambleLimitAndTheMinimumBet()
        {
            using (var run = Play())
            {
                var logic = run.Player.Logic;
                run.Tap(PaytableX, BarY);
                Assert.True(run.Until(() => run.State == GameState.PayTable));

                // More info replaces the pays with the rules text.
                run.Tap(MoreInfoX, BarY);
                var rules = GameRun.Field<MenuLabel>(run.Screen, "rulesText");
                Assert.True(rules.Visible);
                Assert.False(Pay(run, SlotSymbol.Cap, 5).Visible);
                Assert.Contains("up to " + logic.GambleLimit + ".", rules.Text);
                Assert.Contains("bet is " + logic.MinEinsatz + ".", rules.Text);

                // Back leaves the rules for Normal at once and hides them.
                run.Back();
                Assert.Equal(GameState.Normal, run.State);
                Assert.False(rules.Visible);
            }
        }
    }
}
