/*
 * Drives the game through GameRun against the CasinoServer shared through TestEnvironment. The
 * tests check that login pulls the server's account, that credits and the daily highscore are sent
 * and come back in the list, that a name change reaches the server, and that a stopped server or
 * offline mode shows on the highscore page. The constructor starts the server and Dispose stops
 * it. Each test uses its own player ID, so the server's records for one test do not mix with
 * another's. Send sets up server state before a run, and Start builds a run whose account carries
 * that ID.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using VALLALIN.Core.Logic;
using VALLALIN.GameScreens;
using VALLALIN.Objects;
using VALLALIN.UI.Menu.Pages;
using Xunit;

namespace VALLALIN.Tests
{
    /// <summary>
    /// The account and the highscore against the casino server stand-in.
    /// </summary>
    public class OnlineTests : IDisposable
    {
        // Each test is a new player to the server, whose state lives as long as the test run.
        readonly string Id = Guid.NewGuid().ToString("N").Substring(0, 16) + ":VALLALIN";
        /// <summary>
        /// Tap positions in screen coordinates: the button bar's row, the start button, and the
        /// menu's left and right arrows.
        /// </summary>
        const float BarY = 446, StartX = 757, ArrowLeftX = 60, ArrowRightX = 765, ArrowY = 240;

        static CasinoServer.CasinoServer Server { get { return TestEnvironment.Server; } }

        public OnlineTests()
        {
            Server.Start();
        }

        public void Dispose()
        {
            Server.Stop();
        }

        /// <summary>
        /// Encodes the request the way the cmd parameter carries it. The fields are joined with
        /// ';', taken as UTF-8 bytes, turned into Base64 and then URL-escaped. For example, (Id,
        /// "5") becomes Base64 of "Id;5". The result goes to Server.Answer with an empty body.
        /// </summary>
        void Send(string script, string function, params string[] fields)
        {
            string cmd = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join(";", fields)));
            Server.Answer("http://api.example/" + script + "?function=" + function + "&cmd=" + Uri.EscapeDataString(cmd), new byte[0]);
        }

        /// <summary>
        /// Sets this test's ID first and then runs the optional account callback, so a caller can
        /// preset other account fields on top of it.
        /// </summary>
        GameRun Start(Action<PlayerAccount> account = null)
        {
            return new GameRun(a =>
            {
                a.PlayerID = Id;
                if (account != null)
                    account(a);
            });
        }

        /// <summary>
        /// Plays one spin without a win from the game screen, then opens the menu's highscore page.
        /// </summary>
        static HighScorePage SpinAndOpenHighscore(GameRun run)
        {
            run.Play();
            // The coming spin is fixed to a plain matrix with no winning line at bet 40, so the
            // round returns to Normal instead of stopping in Choose.
            GameRun.NextSpin((m, lines) => GameRun.Plain(m) && lines.WinCount == 0, 40);
            run.Tap(StartX, BarY);
            // Waiting for Normal with the screen focused lets the round finish before the menu is
            // opened.
            Assert.True(run.Until(() => run.State == GameState.Normal && run.Manager.FocusedWidget == run.Screen));

            run.Back();
            Assert.True(run.Until(() => run.Menu.IsActive));
            run.Tap(ArrowRightX, ArrowY);
            // The cast to HighScorePage is only made once navigation has stopped on the page
            // reached by the right arrow.
            Assert.True(run.Until(() => !run.Menu.Navigator.IsNavigating));
            return (HighScorePage)run.Menu.Navigator.ActivePage;
        }

        [Fact]
        public void LoginBringsTheServersAccountAndSavesIt()
        {
            // Seeds the server account before the game starts: login creates it, then the name,
            // credits and wait value are changed. This way the values the game ends up showing can
            // only have come from the server.
            Send("gamingapi.php", "apiLogin", Id, "Old", "en");
            Send("gamingapi.php", "apiUpdateUserName", Id, "Srv");
            Send("gamingapi.php", "apiUpdateCredits", Id, "5");
            Send("gamingapi.php", "apiUpdateWait", Id, "1");

            using (var run = Start())
            {
                // A PlayerNo equal to the server's UserNo shows that the login answer has been
                // applied.
                Assert.True(run.Until(() => PlayerAccount.Instance.PlayerNo == Server.Player(Id).UserNo, 100));
                Assert.Equal("Srv", PlayerAccount.Instance.PlayerName);
                Assert.Equal(5, PlayerAccount.Instance.Punktekonto);
                Assert.True(PlayerAccount.Instance.WaitTime > TimeSpan.FromMinutes(59));
                // The logic's credit meter takes the new balance separately from the account, so
                // it is awaited on its own.
                Assert.True(run.Until(() => run.Player.Logic.PunkteKonto == 5));
            }

            // Dropping the singleton and reloading from isolated storage shows the server values
            // were saved, not only held in memory.
            PlayerAccount.ReleaseInstance();
            PlayerAccount.Instance.LoadFromIsolatedStorage();
            Assert.Equal(5, PlayerAccount.Instance.Punktekonto);
            Assert.Equal("Srv", PlayerAccount.Instance.PlayerName);
        }

        [Fact]
        public void CreditsAndTheDailyHighscoreReachTheServerAndComeBackInTheList()
        {
            using (var run = Start())
            {
                var page = SpinAndOpenHighscore(run);
                int credits = PlayerAccount.Instance.Punktekonto;
                // By the time the page is open, the balance after the spin must already be on the
                // server.
                Assert.Equal(credits, Server.Player(Id).Credits);

                // items and loading are private fields of the page, read through GameRun.Field.
                // The list fills while the game runs, so the test waits until it has entries and
                // loading is cleared.
                var items = GameRun.Field<HighscoreItems>(page, "items");
                Assert.True(run.Until(() => items.Count > 0 && !GameRun.Field<bool>(page, "loading"), 200));
                Assert.Equal("HIGHSCORE", page.Caption);
                Assert.Contains(items, i => i.PlayerID == Id && i.Credits == credits);
                Assert.Equal(credits, Server.Highscores("VALLALIN").Single(r => r.PlayerId == Id).Score);
            }
        }

        [Fact]
        public void ANameSetInTheSettingsReachesTheServer()
        {
            // Console.In is swapped for a reader that holds the new name, for the text entry
            // opened by the tap at (610, 325). The original reader is restored in finally, even if
            // an assert fails.
            TextReader input = Console.In;
            try
            {
                using (var run = Start())
                {
                    // The left arrow leads to the settings page.
                    run.Tap(ArrowLeftX, ArrowY);
                    Assert.True(run.Until(() => !run.Menu.Navigator.IsNavigating));
                    Console.SetIn(new StringReader("Zora\n"));
                    run.Tap(610, 325);

                    Assert.True(run.Until(() => Server.Player(Id) != null && Server.Player(Id).Name == "Zora", 100));
                    // The name must arrive through the jackpot_UpdatePlayername function.
                    Assert.Contains(Server.Requests(), r => r.Function == "jackpot_UpdatePlayername");
                }
            }
            finally
            {
                Console.SetIn(input);
            }
        }

        [Fact]
        public void WithTheServerDownTheHighscorePageShowsItsError()
        {
            // Stopping the server before the run starts makes every request from this game go
            // unanswered.
            Server.Stop();
            using (var run = Start())
            {
                var page = SpinAndOpenHighscore(run);
                // The page must end in its error state with loading cleared.
                Assert.True(run.Until(() => GameRun.Field<bool>(page, "error") && !GameRun.Field<bool>(page, "loading"), 200));
            }
        }

        [Fact]
        public void OfflineModeSendsNoHighscore()
        {
            // Counting the earlier requests lets the check below look only at requests made during
            // this run.
            int before = Server.Requests().Count;
            // SendData = false puts the account into offline mode.
            using (var run = Start(account => account.SendData = false))
            {
                var page = SpinAndOpenHighscore(run);
                run.Frames(60);
                Assert.Equal("HIGHSCORE - OFFLINE", page.Caption);
                // The credits still match the server, but no jackpot_ request is sent and no
                // highscore row for this player appears.
                Assert.Equal(PlayerAccount.Instance.Punktekonto, Server.Player(Id).Credits);
                Assert.DoesNotContain(Server.Requests().Skip(before), r => r.Function.StartsWith("jackpot_"));
                Assert.DoesNotContain(Server.Highscores("VALLALIN"), r => r.PlayerId == Id);
            }
        }
    }
}
