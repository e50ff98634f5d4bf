/*
 * Tests HighscoreItems: sorted insertion capped at a hundred entries, at most one entry per player
 * id and day through AddUnique, and a save and load through isolated storage that keeps the order.
 */
using System;
using VALLALIN.Core.Logic;
using Xunit;

namespace VALLALIN.Tests
{
    public class HighscoreTests
    {
        [Fact]
        public void SortedAddKeepsTheBestFirstAndAtMostAHundred()
        {
            var list = new HighscoreItems();
            // 105 scores from 10 to 1050 are added. The list keeps the best hundred, so 1050 comes
            // first, 60 comes last, and 10 to 50 are dropped.
            for (int i = 1; i <= 105; i++)
                list.Add("id" + i, "P" + i, DateTime.Today, i * 10, true);

            Assert.Equal(100, list.Count);
            Assert.Equal(1050, list[0].Credits);
            Assert.Equal(60, list[99].Credits);
        }

        [Fact]
        public void OnePlayerHasOneEntryPerDay()
        {
            var list = new HighscoreItems();
            list.AddUnique("me", "Old", DateTime.Today, 300);
            // A lower score on the same day keeps the entry's 300 credits but takes the newer
            // name.
            list.AddUnique("me", "New", DateTime.Today, 200);
            Assert.Single(list);
            Assert.Equal(300, list[0].Credits);
            Assert.Equal("New", list[0].Name);

            list.AddUnique("me", "New", DateTime.Today, 500);
            // The same player on another day gets a second entry.
            list.AddUnique("me", "New", DateTime.Today.AddDays(-1), 100);
            Assert.Equal(2, list.Count);
            Assert.Equal(500, list[0].Credits);

            // An improved score moves up past the lower ones.
            list.AddUnique("you", "You", DateTime.Today, 400);
            // Raising the earlier day's entry to 450 moves it past 400, and 420 then fits between
            // them.
            list.AddUnique("me", "New", DateTime.Today.AddDays(-1), 450);
            list.AddUnique("him", "Him", DateTime.Today, 420);
            Assert.Equal(new[] { 500, 450, 420, 400 }, list.ConvertAll(i => i.Credits));
        }

        [Fact]
        public void SavedListLoadsBackInOrder()
        {
            var list = new HighscoreItems();
            list.AddUnique("a", "Anna", new DateTime(2026, 5, 1), 300);
            list.AddUnique("b", "Bert", new DateTime(2026, 5, 2), 900);
            list.SaveToIsolatedStorage("test_highscore");

            var loaded = new HighscoreItems();
            loaded.LoadFromIsolatedStorage("test_highscore");

            // The list loads back highest first, so Bert with 900 comes before Anna.
            Assert.Equal(new[] { "Bert", "Anna" }, loaded.ConvertAll(i => i.Name));
            Assert.Equal(new DateTime(2026, 5, 2), loaded[0].Date);
            Assert.Equal(300, loaded[1].Credits);

            // A save that fails keeps the list.
            loaded.SaveToIsolatedStorage("missing/test_highscore");
            // The bad path makes the save fail, and the list in memory keeps both entries.
            Assert.Equal(2, loaded.Count);
        }
    }
}
