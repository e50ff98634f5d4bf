/*
 * Keeps a list of at most 100 high-score entries, ordered by credits from highest to lowest when
 * added in sorted mode, and stores it through PersistentContainer. HighscoreItemComparer gives the
 * descending order used both by the binary-search insert in Add and by the full re-sort in
 * AddUnique. AddUnique merges a repeat entry for the same player on the same calendar day, and
 * sends other entries through Add, which trims the tail. Saving writes one child container per
 * entry in list order, and loading reads them back in that order without re-sorting.
 */
using System;
using System.Collections.Generic;
using VALLALIN.Core.Net;
using VALLALIN.Core.Serialization;

namespace VALLALIN.Core.Logic
{
    internal class HighscoreItemComparer : IComparer<HighscoreItem>
    {
        /// <summary>
        /// Orders by credits, highest first: a with 50 and b with 30 gives -1, so a comes first;
        /// equal credits give 0.
        /// </summary>
        public int Compare(HighscoreItem a, HighscoreItem b)
        {
            int result = 0;
            if (a.Credits < b.Credits)
            {
                result = 1;
            }
            else
            {
                if (a.Credits > b.Credits)
                {
                    result = -1;
                }
                else
                {
                    result = 0;
                }
            }

            return result;
        }
    }

    public class HighscoreItems : List<HighscoreItem>
    {
        public void Add(string playerID, string name, DateTime date, int credits, bool sorted)
        {
            HighscoreItem item = new HighscoreItem();
            item.PlayerID = playerID;
            item.Name = name;
            item.Date = date;
            item.Credits = credits;

            if (sorted)
            {
                // BinarySearch gives a meaningful position only while the list is already in
                // descending-credit order; a miss returns the bitwise complement of the insertion
                // point.
                int index = this.BinarySearch(item, new HighscoreItemComparer());
                if (index < 0)
                {
                    // Negative, so not found, so insert
                    this.Insert(~index, item);
                }
                else
                {
                    // positive, so found, so insert it even there
                    this.Insert(index, item);
                }
            }
            else
            {
                this.Add(item);
            }

            while (this.Count > 100)
            {
                // Trims the list to 100 entries from the end, where sorted order keeps the lowest
                // scores. With 100 entries already present, a score below all of them is inserted
                // at index 100 and removed here at once.
                this.RemoveAt(this.Count - 1);
            }
        }

        public void AddUnique(string playerID, string name, DateTime date, int credits)
        {
            for (int index = 0; index < Count; index++)
            {
                // A match needs the same player ID and the same calendar day, since Date.Date
                // drops the time of day; only the first match is updated.
                if (this[index].PlayerID.Equals(playerID))
                {
                    if (this[index].Date.Date.Equals(date.Date))
                    {
                        this[index].Name = name;
                        if (credits > this[index].Credits)
                        {
                            this[index].Credits = credits;
                            // A higher score can move the entry up, so the whole list is
                            // re-sorted. A lower or equal score keeps the old credits but still
                            // takes the new name.
                            Sort(new HighscoreItemComparer());
                        }

                        return;                        
                    }
                }
            }

            Add(playerID, name, date, credits, true);
        }

        public void SaveToIsolatedStorage(string filename)
        {
            // Any exception is caught and ignored, so the caller gets no sign of a failed save.
            try
            {
                PersistentContainer container = new PersistentContainer();
                for (int index = 0; index < this.Count; index++)
                {
                    PersistentContainer item = container.AddContainer();
                    this[index].SaveToPersistentContainer(item);
                }
                container.SaveToFile(filename);
            }
            catch { }
        }

        public void LoadFromIsolatedStorage(string filename)
        {
            try
            {
                PersistentContainer container = new PersistentContainer();
                // The list is emptied before reading, so a missing file leaves it empty rather
                // than keeping the old entries.
                Clear();
                if (container.LoadFromFile(filename))
                {
                    for (int index = 0; index < container.ItemCount; index++)
                    {
                        PersistentContainer item = container.Items(index);
                        // Entries are added unsorted to keep the saved order, but this still caps
                        // the count at 100.
                        Add(item.AsString("PlayerID"), item.AsString("Name"), item.AsDateTime("Date"), item.AsInteger("Credits"), false);
                    }
                }
            }
            catch
            {
                // A failure partway through leaves an empty list rather than a partial one.
                Clear();
            }
        }

        public HighscoreItems Clone()
        {
            HighscoreItems result = new HighscoreItems();
            for (int index = 0; index < this.Count; index++)
            {
                // This is List.Add with one argument, not the five-argument Add above, so nothing
                // is sorted or trimmed.
                result.Add(this[index].Clone());
            }

            return result;
        }

        public void CopyTo(HighscoreItems dest)
        {
            // Clears dest first, so it ends up holding exactly this list's entries, as Clone
            // results.
            dest.Clear();
            for (int index = 0; index < this.Count; index++)
            {
                dest.Add(this[index].Clone());
            }
        }
    }

    /// <summary>
    /// Carries the result of a high-score query, an entry count and an error flag, both set at
    /// construction.
    /// </summary>
    public class QueryHighScoreEventArgs : EventArgs
    {
        private int count;
        private bool error;

        public int Count
        {
            get { return count; }
        }

        public bool Error
        {
            get { return error; }
        }

        public QueryHighScoreEventArgs(int count, bool error)
        {
            this.count = count;
            this.error = error;
        }
    }
}
