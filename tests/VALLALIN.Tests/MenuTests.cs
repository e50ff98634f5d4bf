/*
 * Tests the main menu over a running game. It covers page changes by the arrows, the settings
 * switches and their effect on the sound manager, taps on scaled buttons, a name typed in through
 * the console, the offline highscore page and its drag scrolling, and the link button. Each test
 * builds a GameRun, sometimes seeding the account first, and moves between pages with Navigate.
 * After Play closes the menu, SavedAccount reads the account file to check what was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Serialization;
using VALLALIN.UI.Menu;
using VALLALIN.UI.Menu.Pages;
using Xunit;

namespace VALLALIN.Tests
{
    public class MenuTests
    {
        const float ArrowLeftX = 60, ArrowRightX = 765, ArrowY = 240;
        const float PlayX = 400, PlayY = 235;
        const float SoundX = 180, MusicX = 390, NameX = 610, ButtonRowY = 325, SendX = 390, SendY = 150;

        static void Navigate(GameRun run, float arrowX)
        {
            // Ten frames pass before the arrow tap. The wait afterwards lets the navigation finish
            // so the next tap lands on the new page.
            run.Frames(10);
            run.Tap(arrowX, ArrowY);
            Assert.True(run.Until(() => !run.Menu.Navigator.IsNavigating));
        }

        static PersistentContainer SavedAccount()
        {
            var data = new PersistentContainer();
            // LoadFromFile reports failure by returning false, so a missing account file fails the
            // test here.
            Assert.True(data.LoadFromFile("VALLALIN.dat"));
            return data;
        }

        [Fact]
        public void SwitchesChangeTheSoundManagerAndAreSavedWhenTheMenuCloses()
        {
            using (var run = new GameRun())
            {
                // The left arrow leads from the first page to the settings page.
                Navigate(run, ArrowLeftX);
                Assert.IsType<SettingsPage>(run.Menu.Navigator.ActivePage);

                run.Tap(SoundX, ButtonRowY);
                run.Tap(MusicX, ButtonRowY);
                run.Tap(SendX, SendY);
                // The switches act at once on the sound manager and the account. The saved file is
                // checked only after Play closes the menu.
                Assert.False(run.Manager.SoundManager.SoundOn);
                Assert.False(run.Manager.SoundManager.MusicOn);
                Assert.False(PlayerAccount.Instance.SendData);

                Navigate(run, ArrowRightX);
                run.Tap(PlayX, PlayY);
                Assert.True(run.Until(() => !run.Menu.Visible));

                var data = SavedAccount();
                Assert.False(data.AsBoolean("sound"));
                Assert.False(data.AsBoolean("music"));
                Assert.False(data.AsBoolean("senddata"));
            }
        }

        [Fact]
        public void MusicSwitchedOffPausesAllMusicAndStopCallsStillStopWhatPlays()
        {
            // The callback sets GameSettings rather than the account it receives, so sound and
            // music both start switched on.
            using (var run = new GameRun(account => GameSettings.SoundOn = GameSettings.MusicOn = true))
            {
                var sound = run.Manager.SoundManager;
                // The private sound banks are read so the test holds the instances themselves and
                // can check their states.
                var effects = GameRun.Field<Dictionary<string, SoundEffectInstance>>(sound, "soundBank");
                var music = GameRun.Field<Dictionary<string, SoundEffectInstance>>(sound, "musicBank");
                Navigate(run, ArrowLeftX);
                sound.PlaySound("click", true);
                sound.PlayMusic("reelrun", true);
                sound.PlayMusic("Teaser", true);
                SoundEffectInstance click = effects["click"], reelrun = music["reelrun"], teaser = music["Teaser"];

                run.Tap(SoundX, ButtonRowY);
                run.Tap(MusicX, ButtonRowY);
                // Switching music off pauses both music instances.
                Assert.Equal(SoundState.Paused, reelrun.State);
                Assert.Equal(SoundState.Paused, teaser.State);
                // Stop calls still stop instances while sound and music are off.
                sound.StopSound("click");
                sound.StopMusic("reelrun");
                Assert.Equal(SoundState.Stopped, click.State);
                Assert.Equal(SoundState.Stopped, reelrun.State);

                // Music switched back on resumes Teaser. reelrun was stopped and has been removed
                // from the bank.
                run.Tap(MusicX, ButtonRowY);
                Assert.Equal(SoundState.Playing, teaser.State);
                Assert.False(music.ContainsKey("reelrun"));

                // A banked instance made the loop and then stopped leaves no loop behind.
                sound.PlayMusic("feature_loop", false);
                // These calls have no asserts. The test passes as long as none of them throws.
                sound.PlayMusicLoop("feature_loop");
                sound.StopMusic("feature_loop");
                run.Frames(1);
                sound.PauseMusicLoop();
                sound.ResumeMusicLoop();
            }
        }

        [Fact]
        public void ButtonsOfAScaledPageTakeTapsOnlyWhereTheyAreDrawn()
        {
            using (var run = new GameRun(account => GameSettings.SoundOn = true))
            {
                var page = run.Menu.Navigator.ActivePage;
                var play = GameRun.Field<MenuGameButton>(page, "btnPlay");
                // At half scale, a tap at three quarters of the button's unscaled size lies
                // outside the drawn button and must not start play.
                page.Scale = 0.5f;
                run.Tap(play.Position.X + play.Width * 0.75f, play.Position.Y + play.Height * 0.75f);
                // The menu stays open through 60 frames, so the tap was ignored.
                Assert.False(run.Until(() => !run.Menu.Visible, 60));
                // The scale is restored before the arrows are used.
                page.Scale = 1;

                Navigate(run, ArrowLeftX);
                page = run.Menu.Navigator.ActivePage;
                var sound = GameRun.Field<MenuCheckButton>(page, "btnSound");
                page.Scale = 0.5f;
                run.Tap(sound.Position.X + sound.Width * 0.75f, sound.Position.Y + sound.Height * 0.75f);
                // SoundOn is still true, so the outer tap missed. Each inner tap then toggles it,
                // first off and then on.
                Assert.True(run.Manager.SoundManager.SoundOn);
                run.Tap(sound.Position.X + sound.Width * 0.25f, sound.Position.Y + sound.Height * 0.25f);
                Assert.False(run.Manager.SoundManager.SoundOn);
                run.Tap(sound.Position.X + sound.Width * 0.25f, sound.Position.Y + sound.Height * 0.25f);
                Assert.True(run.Manager.SoundManager.SoundOn);
            }
        }

        [Fact]
        public void TypedNameIsCutFilteredAndSavedAndAnEmptyOneChangesNothing()
        {
            // The name is read from the console, so Console.In is replaced for the test and
            // restored in finally, even if an assert fails.
            TextReader input = Console.In;
            try
            {
                using (var run = new GameRun())
                {
                    Navigate(run, ArrowLeftX);

                    // An empty line leaves the name at "Player".
                    Console.SetIn(new StringReader("\n"));
                    run.Tap(NameX, ButtonRowY);
                    run.Frames(10);
                    Assert.Equal("Player", PlayerAccount.Instance.PlayerName);

                    // The euro sign and the spaces are dropped. The remaining "AnnMariaRosalinde"
                    // is cut to its first 12 characters, "AnnMariaRosa".
                    Console.SetIn(new StringReader("Ann\u20ac Maria Rosalinde\n"));
                    run.Tap(NameX, ButtonRowY);
                    // The entry completes over later frames, so the test waits up to 60 frames for
                    // the name to change.
                    Assert.True(run.Until(() => PlayerAccount.Instance.PlayerName != "Player", 60));
                    Assert.Equal("AnnMariaRosa", PlayerAccount.Instance.PlayerName);

                    Navigate(run, ArrowRightX);
                    run.Tap(PlayX, PlayY);
                    Assert.True(run.Until(() => !run.Menu.Visible));
                    // The name is saved under the "playername" key.
                    Assert.Equal("AnnMariaRosa", SavedAccount().AsString("playername"));
                }
            }
            finally
            {
                Console.SetIn(input);
            }
        }

        [Fact]
        public void HighscorePageShowsTheOfflineListInOrderAndScrolls()
        {
            using (var run = new GameRun(account =>
            {
                account.SendData = false;
                var list = new HighscoreItems();
                for (int i = 1; i <= 15; i++)
                    list.AddUnique("id" + i, "P" + i, DateTime.Today, (i * 37) % 100 * 10);
                list.SaveToIsolatedStorage("zennefen_vallalin_highscore");
            }))
            {
                Navigate(run, ArrowRightX);
                var page = (HighScorePage)run.Menu.Navigator.ActivePage;
                // With SendData off, the page shows the offline list.
                Assert.Equal("HIGHSCORE - OFFLINE", page.Caption);

                var items = GameRun.Field<HighscoreItems>(page, "items");
                Assert.Equal(15, items.Count);
                for (int i = 1; i < items.Count; i++)
                    Assert.True(items[i - 1].Credits >= items[i].Credits);

                // A drag of 100 pixels leaves scrollTarget below 50.
                run.Drag(new Vector2(400, 350), new Vector2(400, 250), 5);
                float scrolled = GameRun.Field<float>(page, "scrollTarget");
                Assert.True(scrolled < 50);

                // A long drag of 340 pixels upward stops at -96, three steps of 32. After 20
                // frames scrollPosition has reached it, compared rounded to whole numbers.
                run.Drag(new Vector2(400, 400), new Vector2(400, 60), 5);
                run.Frames(20);
                Assert.Equal(-32 * 3, GameRun.Field<float>(page, "scrollTarget"));
                Assert.Equal(-96, GameRun.Field<float>(page, "scrollPosition"), 0);
            }
        }

        [Fact]
        public void LinkButtonHandsTheAddressToTheHost()
        {
            // Console.Out is replaced by a StringWriter to capture what the link button sends to
            // the host, and restored in finally.
            TextWriter output = Console.Out;
            var host = new StringWriter();
            try
            {
                using (var run = new GameRun())
                {
                    run.Frames(15);
                    Console.SetOut(host);
                    // The tap is on the link button near the bottom left of the first page.
                    run.Tap(77, 455);
                    run.Frames(20);
                }
            }
            finally
            {
                Console.SetOut(output);
            }
            // Checked on the captured text after the game is disposed: it must contain the VIEW
            // intent action followed by the page's address.
            Assert.Contains("android.intent.action.VIEW http://www.facebook.com/ExampleGamePage", host.ToString());
        }
    }
}
