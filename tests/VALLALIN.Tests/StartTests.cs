/*
 * Covers what a player meets at start-up: once a GameRun is built, the start screen is gone and
 * the menu holds focus on its main page. The right arrow cycles MainMenu, HighScore, Settings and
 * back to MainMenu, the left arrow goes the other way, and Back undoes the last page change. Play
 * hands focus to the game screen, and Back brings the menu back without the game exiting. Two
 * tests check that deactivating and quitting write the account to isolated storage, by dropping
 * the singleton and reloading it.
 */
using System;
using System.Reflection;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Widgets;
using VALLALIN.UI.Menu.Pages;
using Xunit;

namespace VALLALIN.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Screen positions of the page arrows and the Play button that Tap presses in the tests
        /// below.
        /// </summary>
        const float ArrowLeftX = 60, ArrowRightX = 765, ArrowY = 240;
        const float PlayX = 400, PlayY = 235;

        [Fact]
        public void TheStartScreenGivesWayToTheMenuOverTheGame()
        {
            using (var run = new GameRun())
            {
                // The start screen field already reads null once the run is built, so every test
                // begins past it.
                Assert.Null(GameRun.Field<object>(run.Game, "startScreen"));
                Assert.Same(run.Menu, run.Manager.FocusedWidget);
                Assert.IsType<MainMenuPage>(run.Menu.Navigator.ActivePage);
                Assert.True(run.Menu.Navigator.ActivePage.IsActive);
            }
        }

        [Fact]
        public void ArrowsMoveThroughThePagesAndBackRetracesThem()
        {
            using (var run = new GameRun())
            {
                var navigator = run.Menu.Navigator;

                // Three right taps wrap around: MainMenu to HighScore to Settings and back to
                // MainMenu.
                run.Tap(ArrowRightX, ArrowY);
                Assert.True(run.Until(() => !navigator.IsNavigating));
                Assert.IsType<HighScorePage>(navigator.ActivePage);

                run.Frames(10);
                run.Tap(ArrowRightX, ArrowY);
                Assert.True(run.Until(() => !navigator.IsNavigating));
                Assert.IsType<SettingsPage>(navigator.ActivePage);

                run.Frames(10);
                run.Tap(ArrowRightX, ArrowY);
                Assert.True(run.Until(() => !navigator.IsNavigating));
                Assert.IsType<MainMenuPage>(navigator.ActivePage);

                run.Frames(10);
                // From MainMenu the left arrow wraps back to Settings and hides page 0.
                run.Tap(ArrowLeftX, ArrowY);
                Assert.True(run.Until(() => !navigator.IsNavigating));
                Assert.IsType<SettingsPage>(navigator.ActivePage);
                Assert.False(navigator.Page(0).Visible);

                run.Frames(10);
                // Back undoes the last step, so it returns from Settings to MainMenu instead of
                // moving on to HighScore, and shows MainMenu again.
                run.Back();
                Assert.True(run.Until(() => !navigator.IsNavigating));
                Assert.IsType<MainMenuPage>(navigator.ActivePage);
                Assert.True(navigator.ActivePage.Visible);
            }
        }

        [Fact]
        public void PlayGivesTheGameTheFocusAndBackOpensTheMenuAgain()
        {
            using (var run = new GameRun())
            {
                run.Tap(PlayX, PlayY);
                Assert.True(run.Until(() => !run.Menu.Visible));
                Assert.Same(run.Screen, run.Manager.FocusedWidget);

                // Back from the game reactivates the menu on its main page, and IsExiting stays
                // false, so this Back does not quit.
                run.Back();
                Assert.True(run.Until(() => run.Menu.IsActive));
                Assert.Same(run.Menu, run.Manager.FocusedWidget);
                Assert.IsType<MainMenuPage>(run.Menu.Navigator.ActivePage);
                Assert.False(run.Game.IsExiting());
            }
        }

        [Fact]
        public void DeactivationSavesTheAccount()
        {
            using (var run = new GameRun())
            {
                PlayerAccount.Instance.Punktekonto = 777;
                // OnDeactivated is not public, so it is invoked by reflection with the game as
                // sender and empty event args.
                typeof(SlotMachineGame).GetMethod("OnDeactivated", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(run.Game, new object[] { run.Game, EventArgs.Empty });

                // Releasing the singleton and reloading it shows that 777 was read back from
                // storage and not just held in memory.
                PlayerAccount.ReleaseInstance();
                PlayerAccount.Instance.LoadFromIsolatedStorage();
                Assert.Equal(777, PlayerAccount.Instance.Punktekonto);
            }
        }

        [Fact]
        public void QuittingThroughBackOnTheMenuSavesTheAccount()
        {
            using (var run = new GameRun())
            {
                run.Play();
                // A tap at this spot on the bar sets the stake to 60, which is then looked for
                // after reloading.
                run.Tap(530, 446);
                Assert.Equal(60, run.Player.Logic.Einsatz);
                run.Back();
                Assert.True(run.Until(() => run.Menu.IsActive));

                // This Back is sent while the menu is active, and one frame lets the quit happen
                // before the account is reloaded.
                run.Host.Back();
                run.Frames(1);

                PlayerAccount.ReleaseInstance();
                PlayerAccount.Instance.LoadFromIsolatedStorage();
                Assert.Equal(60, PlayerAccount.Instance.Einsatz);
            }
        }
    }

    static class GameExtensions
    {
        /// <summary>
        /// Whether the game was asked to exit.
        /// </summary>
        public static bool IsExiting(this Microsoft.Xna.Framework.Game game)
        {
            // Reads the non-public _shouldExit field of the framework's Game through reflection
            // and unboxes it as bool.
            return (bool)typeof(Microsoft.Xna.Framework.Game).GetField("_shouldExit", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
        }
    }
}
