/*
 * Checks that the player account writes its values to isolated storage and reads them back, fills
 * in defaults for a new player, and drops a highscore saved on an earlier day. Every test starts
 * with neither the account file nor the highscore list on disk. PlayerAccount.ReleaseInstance
 * makes the next Instance access build a fresh object, so anything it shows must have come from
 * storage.
 */
using System;
using System.IO.IsolatedStorage;
using VALLALIN.Core.Logic;
using VALLALIN.Core.Serialization;
using Xunit;

namespace VALLALIN.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so this runs before each one. The
        /// files are deleted before the singleton is released so that no saved data or cached
        /// object carries over from one test into the next.
        /// </summary>
        public AccountTests()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists("VALLALIN.dat")) store.DeleteFile("VALLALIN.dat");
                if (store.FileExists("zennefen_vallalin_highscore")) store.DeleteFile("zennefen_vallalin_highscore");
            }
            PlayerAccount.ReleaseInstance();
        }

        [Fact]
        public void SavedAccountLoadsBack()
        {
            var account = PlayerAccount.Instance;
            account.LoadFromIsolatedStorage();
            account.Punktekonto = 1234;
            account.Einsatz = 80;
            account.PlayerName = "Anna";
            account.SendData = false;
            account.UpdateHighscore(900);
            account.SaveToIsolatedStorage();

            // Releasing the instance and loading a new one shows the values came from the file and
            // not from the object that set them.
            PlayerAccount.ReleaseInstance();
            var loaded = PlayerAccount.Instance;
            loaded.LoadFromIsolatedStorage();

            Assert.Equal(1234, loaded.Punktekonto);
            Assert.Equal(80, loaded.Einsatz);
            Assert.Equal("Anna", loaded.PlayerName);
            Assert.False(loaded.SendData);
            Assert.Equal(900, loaded.Highscore);
            // PlayerID is also restored, so a reloaded account keeps the identity it was saved
            // with.
            Assert.Equal(account.PlayerID, loaded.PlayerID);
        }

        [Fact]
        public void NewPlayerStartsWithDefaults()
        {
            // With no file present, loading gives Punktekonto 2500 and Einsatz 40.
            PlayerAccount.Instance.LoadFromIsolatedStorage();

            Assert.Equal(2500, PlayerAccount.Instance.Punktekonto);
            Assert.Equal(40, PlayerAccount.Instance.Einsatz);
            Assert.EndsWith(":VALLALIN", PlayerAccount.Instance.PlayerID);
        }

        [Fact]
        public void HighscoreOfAnEarlierDayIsReset()
        {
            // The file is written directly with the keys "punkte", "highscore" and
            // "highscoredate", the layout the account reads back on load.
            var data = new PersistentContainer();
            data.AsInteger("punkte", 500);
            data.AsInteger("highscore", 700);
            // The highscore date is three days back, so the highscore loads as 0. "punkte" is
            // unaffected and still loads as 500.
            data.AsDateTime("highscoredate", DateTime.Now.AddDays(-3));
            data.SaveToFile("VALLALIN.dat");

            PlayerAccount.Instance.LoadFromIsolatedStorage();

            Assert.Equal(0, PlayerAccount.Instance.Highscore);
            Assert.Equal(500, PlayerAccount.Instance.Punktekonto);
        }

        [Fact]
        public void HighscoreOfTodayIsKept()
        {
            var data = new PersistentContainer();
            data.AsInteger("highscore", 700);
            // A highscore dated today survives the load unchanged.
            data.AsDateTime("highscoredate", DateTime.Now);
            data.SaveToFile("VALLALIN.dat");

            PlayerAccount.Instance.LoadFromIsolatedStorage();

            Assert.Equal(700, PlayerAccount.Instance.Highscore);
        }
    }
}
