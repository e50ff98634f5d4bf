/*
 * Tests the card gamble that can follow a winning spin, plus the deck it deals from. Gamble seeds
 * a plain spin that wins on one or two lines, taps start and then the gamble button, and returns
 * the run once the card game has the focus and its colour choice is enabled. Guess reads the
 * private next card so it can tap the right or the wrong colour on purpose. Meter and Credits read
 * PunkteGewinn and PunkteKonto, the amounts the asserts follow across guesses, the half collect
 * and the end of a game. The two deck tests use CardFactory alone.
 */
using System.Collections.Generic;
using VALLALIN.Core.GameObjects;
using VALLALIN.GameScreens;
using VALLALIN.Objects;
using Xunit;

namespace VALLALIN.Tests
{
    public class GambleTests
    {
        const float BarY = 446, StartX = 757, GambleX = 681;
        const float ButtonY = 358, RedX = 295, BlackX = 365, HalfX = 435;

        /// <summary>
        /// Plays a spin that wins on one or two lines and takes the win into the card game.
        /// </summary>
        static GameRun Gamble(out CardGame cardGame)
        {
            var run = new GameRun();
            run.Play();
            var player = run.Player;

            GameRun.NextSpin((m, lines) => GameRun.Plain(m) && lines.WinCount > 0 && lines.WinCount <= 2 && lines.WinType == -1, player.Logic.Einsatz);
            run.Tap(StartX, BarY);
            // Choose is the state after a win in which the gamble button is offered.
            Assert.True(run.Until(() => run.State == GameState.Choose));

            run.Tap(GambleX, BarY);
            // The card game is copied into a local because a lambda cannot capture an out
            // parameter, and the wait below needs it.
            var game = cardGame = GameRun.Field<CardGame>(run.Screen, "cardGame");
            Assert.True(run.Until(() => run.State == GameState.GambleCards && GameRun.Field<CardColorState>(game, "colorState").Enabled));
            // Focus must move to the card game widget, or taps would not reach its buttons.
            Assert.Same(game, run.Manager.FocusedWidget);
            return run;
        }

        static int Meter(GameRun run) { return run.Player.Logic.PunkteGewinn; }

        static int Credits(GameRun run) { return run.Player.Logic.PunkteKonto; }

        static void Guess(GameRun run, CardGame game, bool right)
        {
            // The next card's colour decides which button counts as right. For a wanted right
            // guess the matching colour is tapped; otherwise the other one.
            bool red = GameRun.Field<Card>(game, "nextCard").Color == CardColor.Red;
            run.Tap(red == right ? RedX : BlackX, ButtonY);
            // Waits until the game accepts the next guess or has ended.
            Assert.True(run.Until(() => game.CanSelect || game.GameOver));
        }

        [Fact]
        public void GuessesClimbTheLadderCollectHalfBooksAndAWrongOneLosesAll()
        {
            CardGame game;
            using (var run = Gamble(out game))
            {
                int credits = Credits(run);
                // Gewinn is what the next right guess pays, which is more than the meter holds
                // now.
                int prize = game.Gewinn;
                Assert.True(prize > Meter(run));

                Guess(run, game, true);
                Assert.Equal(prize, game.Punkte);
                Assert.Equal(prize, Meter(run));
                Assert.True(game.Gewinn > prize);

                // Half keeps prize / 2 in play and books the rest. With a prize of 101, Punkte
                // becomes 50 and credits rise by 51, because of integer division.
                run.Tap(HalfX, ButtonY);
                Assert.Equal(prize / 2, game.Punkte);
                Assert.Equal(prize / 2, Meter(run));
                Assert.Equal(credits + prize - prize / 2, Credits(run));
                Assert.False(game.GameOver);

                // The prize shown after the half is what the next right guess pays.
                int shown = game.Gewinn;
                Guess(run, game, true);
                Assert.Equal(shown, game.Punkte);
                Assert.Equal(shown, Meter(run));

                // A wrong guess empties the meter. Credits keep only the part booked by the half.
                Guess(run, game, false);
                Assert.True(game.GameOver);
                Assert.Equal(0, Meter(run));
                Assert.True(run.Until(() => run.State == GameState.Normal, 200));
                Assert.Equal(credits + prize - prize / 2, Credits(run));
            }
        }

        [Fact]
        public void ReachingTheTopWinsTheGameAndItsPrizeIsBooked()
        {
            CardGame game;
            using (var run = Gamble(out game))
            {
                int credits = Credits(run);
                // Right guesses continue until the game ends, which here can only happen by
                // reaching the top.
                while (!game.GameOver)
                    Guess(run, game, true);

                Assert.True(game.GameWon);
                // The top of the ladder pays 14000.
                Assert.Equal(14000, game.Punkte);
                Assert.Equal(14000, Meter(run));

                // Back leaves the won game: the prize is booked and the focus returns to the game
                // screen.
                run.Back();
                Assert.True(run.Until(() => run.State == GameState.Normal));
                Assert.Equal(credits + 14000, Credits(run));
                Assert.Same(run.Screen, run.Manager.FocusedWidget);
            }
        }

        [Fact]
        public void TheDeckDealsFiftyTwoDistinctCards()
        {
            var deck = new CardFactory();
            // The same factory is shuffled three times. Each deal must hold 52 distinct value and
            // symbol pairs.
            for (int shuffle = 0; shuffle < 3; shuffle++)
            {
                deck.Shuffle();
                var seen = new HashSet<string>();
                foreach (Card card in deck.GetCards())
                    Assert.True(seen.Add(card.Value + " " + card.Symbol));
                Assert.Equal(52, seen.Count);
            }
        }

        [Fact]
        public void ANewDeckLeavesCardsInTheirPlaceAsOftenAsAFairShuffle()
        {
            // A fair shuffle leaves one card of 52 where it was dealt on average; a biased one
            // about half as many.
            int stayed = 0;
            // Over 2000 decks a fair shuffle leaves about 2000 cards in place in total. A biased
            // one leaves about 1000, which falls outside the range 1600 to 2400.
            for (int deck = 0; deck < 2000; deck++)
            {
                List<Card> cards = new CardFactory().GetCards();
                for (int i = 0; i < cards.Count; i++)
                    if (((int)cards[i].Symbol - 1) * 13 + (int)cards[i].Value - 1 == i)
                        stayed++;
            }
            Assert.InRange(stayed, 1600, 2400);
        }
    }
}
