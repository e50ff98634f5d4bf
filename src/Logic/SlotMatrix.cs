using VALLALIN.Core.RNG;

namespace VALLALIN.Logic
{
    /// <summary>
    /// The stop symbols of one spin, indexed [reel, row] for 5 reels of 3 rows. Only the 1-2-3-2-1
    /// window is visible: row 0 of reels 0 and 4, rows 0-1 of reels 1 and 3, all rows of reel 2.
    /// </summary>
    public class SlotMatrix
    {
        internal const int Reels = 5;
        internal const int Rows = 3;

        private static readonly int[] visibleRows = { 1, 2, 3, 2, 1 };

        private SlotSymbol[,] values = new SlotSymbol[Reels, Rows];
        private int[] reelIndex = new int[Reels];

        public SlotMatrix()
        {
            // A neutral low symbol, so a fresh matrix shows neither scatters nor wins.
            for (int reel = 0; reel < Reels; reel++)
            {
                for (int row = 0; row < Rows; row++)
                    values[reel, row] = SlotSymbol.Nine;
            }
        }

        /// <summary>
        /// The strip position of each reel: row 0 shows that stop, rows 1 and 2 the next ones.
        /// </summary>
        public int[] ReelIndex { get { return reelIndex; } }

        public int ScatterCount
        {
            get
            {
                int count = 0;
                for (int reel = 0; reel < Reels; reel++)
                {
                    for (int row = 0; row < visibleRows[reel]; row++)
                    {
                        if (values[reel, row] == SlotSymbol.Bonus)
                            count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// The tower trigger: the single visible cells of reels 0 and 4 show the same high symbol.
        /// </summary>
        public bool WildFeature
        {
            get
            {
                SlotSymbol symbol = values[0, 0];
                return symbol >= SlotSymbol.Cap && symbol <= SlotSymbol.Shield && values[Reels - 1, 0] == symbol;
            }
        }

        internal static int VisibleRows(int reel)
        {
            return visibleRows[reel];
        }

        /// <summary>
        /// Draws new strip positions. In the feature reel 2 is not spun: it keeps its position and
        /// holds the tower.
        /// </summary>
        public void Generate(PARS parSheet, bool feature)
        {
            for (int reel = 0; reel < Reels; reel++)
            {
                if (feature && reel == 2)
                {
                    SetTower(reel);
                    continue;
                }

                int length = parSheet.StripLength(reel, feature);
                reelIndex[reel] = CasinoRNG.GetNumber(0, length);

                for (int row = 0; row < Rows; row++)
                    values[reel, row] = parSheet.StripSymbol(reel, reelIndex[reel] + row, feature);
            }
        }

        public void CopyTo(SlotMatrix target)
        {
            for (int reel = 0; reel < Reels; reel++)
            {
                target.reelIndex[reel] = reelIndex[reel];
                for (int row = 0; row < Rows; row++)
                    target.values[reel, row] = values[reel, row];
            }
        }

        public SlotSymbol GetValues(int reel, int row)
        {
            return values[reel, row];
        }

        internal void SetValue(int reel, int row, SlotSymbol symbol)
        {
            values[reel, row] = symbol;
        }

        public bool ScatterAt(int reel)
        {
            for (int row = 0; row < visibleRows[reel]; row++)
            {
                if (values[reel, row] == SlotSymbol.Bonus)
                    return true;
            }
            return false;
        }

        public bool LineIsScatter(int reel)
        {
            return ScatterAt(reel);
        }

        public void ApplyWildRow()
        {
            SetTower(2);
        }

        /// <summary>
        /// In the feature reel 2 holds the tower, so only the other reels are looked at.
        /// </summary>
        public bool HasMystery(bool feature)
        {
            for (int reel = 0; reel < Reels; reel++)
            {
                if (feature && reel == 2)
                    continue;

                for (int row = 0; row < visibleRows[reel]; row++)
                {
                    if (values[reel, row] == SlotSymbol.Mystery)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns every Mystery, hidden rows included, into one symbol drawn from Cap..Nine.
        /// </summary>
        public SlotSymbol ApplyMystery()
        {
            SlotSymbol symbol = (SlotSymbol)CasinoRNG.GetNumber((int)SlotSymbol.Cap, (int)SlotSymbol.Nine + 1);

            for (int reel = 0; reel < Reels; reel++)
            {
                for (int row = 0; row < Rows; row++)
                {
                    if (values[reel, row] == SlotSymbol.Mystery)
                        values[reel, row] = symbol;
                }
            }
            return symbol;
        }

        private void SetTower(int reel)
        {
            values[reel, 0] = SlotSymbol.Tower1;
            values[reel, 1] = SlotSymbol.Tower2;
            values[reel, 2] = SlotSymbol.Tower3;
        }
    }
}
