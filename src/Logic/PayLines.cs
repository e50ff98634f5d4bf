using System;
using System.Collections.Generic;

using VALLALIN.Objects;

namespace VALLALIN.Logic
{
    /// <summary>
    /// The 13 pay lines of the "25 ways": 12 paths through the window paying left to right and
    /// right to left (lines 1-12), plus the scatter line over all visible cells (line 13).
    /// </summary>
    public class PayLines : List<PayLine>
    {
        /// <summary>
        /// Total win as a multiple of the bet from which the BigWin, SuperBigWin and MegaBigWin
        /// banners show.
        /// </summary>
        private static readonly int[] winTypeFactors = { 15, 40, 150 };

        private int scatterCount;

        public PayLines()
        {
            // Paths through reel 0 row 0, reel 1 row r1, reel 2 row r2, reel 3 row r3, reel 4 row 0.
            int line = 1;
            for (int r1 = 0; r1 < SlotMatrix.VisibleRows(1); r1++)
            {
                for (int r2 = 0; r2 < SlotMatrix.VisibleRows(2); r2++)
                {
                    for (int r3 = 0; r3 < SlotMatrix.VisibleRows(3); r3++)
                    {
                        byte[,] map = new byte[SlotMatrix.Reels, SlotMatrix.Rows];
                        map[0, 0] = 1;
                        map[1, r1] = 1;
                        map[2, r2] = 1;
                        map[3, r3] = 1;
                        map[4, 0] = 1;
                        Add(new PayLine(line++, map, false));
                    }
                }
            }

            byte[,] scatterMap = new byte[SlotMatrix.Reels, SlotMatrix.Rows];
            for (int reel = 0; reel < SlotMatrix.Reels; reel++)
            {
                for (int row = 0; row < SlotMatrix.VisibleRows(reel); row++)
                    scatterMap[reel, row] = 1;
            }
            Add(new PayLine(line, scatterMap, true));
        }

        public int Einsatz { get; set; }

        /// <summary>
        /// During the free games scatters neither count nor pay.
        /// </summary>
        public bool Feature { get; set; }

        public int ScatterCount { get { return Feature ? 0 : scatterCount; } }

        public int WinCount
        {
            get
            {
                int result = 0;
                foreach (PayLine line in this)
                {
                    if (line.LineWon)
                        result++;
                }
                return result;
            }
        }

        public int TotalWin
        {
            get
            {
                int result = 0;
                foreach (PayLine line in this)
                    result += line.Win;
                return result;
            }
        }

        /// <summary>
        /// True when a line shows five of a kind.
        /// </summary>
        public bool WinAlert
        {
            get
            {
                foreach (PayLine line in this)
                {
                    if (line.WinAlert)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// -1 for no banner, else the WinTextType value for the total win measured in bets.
        /// </summary>
        public int WinType
        {
            get
            {
                int result = -1;
                for (int i = 0; i < winTypeFactors.Length; i++)
                {
                    if (Einsatz > 0 && TotalWin >= winTypeFactors[i] * Einsatz)
                        result = i;
                }
                return result;
            }
        }

        /// <summary>
        /// Evaluates every line on the matrix. With keepHigher a line keeps its previous result
        /// when that paid at least as much, so a re-evaluation never takes a win away; without
        /// it the previous evaluation is replaced.
        /// </summary>
        public void CalculateWinning(SlotMatrix matrix, bool keepHigher)
        {
            scatterCount = matrix.ScatterCount;

            foreach (PayLine line in this)
                line.Evaluate(matrix, Einsatz, Feature, keepHigher);
        }

        public List<PayLine> GetWinLines()
        {
            List<PayLine> result = new List<PayLine>();
            foreach (PayLine line in this)
            {
                if (line.LineWon)
                    result.Add(line);
            }
            return result;
        }

        /// <summary>
        /// Adds each animation type the won cells need once.
        /// </summary>
        public void ToAnimationList(List<SlotAnimationType> list)
        {
            foreach (PayLine line in this)
            {
                for (int i = 0; i < line.CellCount; i++)
                {
                    if (!line.Won(i))
                        continue;

                    SlotAnimationType type = AnimationHelper.WinPatternToType(line.Symbol(i), false);
                    if (type != SlotAnimationType.None && type != SlotAnimationType.Mystery && !list.Contains(type))
                        list.Add(type);
                }
            }
        }

        public void ToAnimationMap(ref int[,] map)
        {
            Array.Clear(map, 0, map.Length);
            foreach (PayLine line in this)
                line.ToAnimationMap(ref map, false);
        }

        public void ToSlotMap(ref int[,] map)
        {
            Array.Clear(map, 0, map.Length);
            foreach (PayLine line in this)
                line.ToSlotMap(ref map, false);
        }
    }
}
