using System;

namespace VALLALIN.Logic
{
    /// <summary>
    /// One of the 12 paths through the 1-2-3-2-1 window (one cell per reel), or the scatter line
    /// over all 9 visible cells. A path pays 3 or more of a kind from reel 0 inward or from reel
    /// 4 inward; only the higher of the two counts. The covered cells are indexed in Map order:
    /// reel by reel, rows top-down.
    /// </summary>
    public class PayLine
    {
        private int line;
        private byte[,] map;
        private bool scatter;
        private int[] cellReel;
        private int[] cellRow;

        private SlotSymbol[] symbols;
        private bool[] won;
        private SlotSymbol winSymbol;
        private int count;
        private int win;

        internal PayLine(int line, byte[,] map, bool scatter)
        {
            this.line = line;
            this.map = map;
            this.scatter = scatter;

            int cells = 0;
            foreach (byte value in map)
            {
                if (value != 0)
                    cells++;
            }

            cellReel = new int[cells];
            cellRow = new int[cells];
            symbols = new SlotSymbol[cells];
            won = new bool[cells];

            int index = 0;
            for (int reel = 0; reel < map.GetLength(0); reel++)
            {
                for (int row = 0; row < map.GetLength(1); row++)
                {
                    if (map[reel, row] != 0)
                    {
                        cellReel[index] = reel;
                        cellRow[index] = row;
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// 1-based: 1..12 are the paths, 13 is the scatter line.
        /// </summary>
        public int Line { get { return line; } }

        /// <summary>
        /// [reel, row], non-zero on the cells the line covers.
        /// </summary>
        public byte[,] Map { get { return map; } }

        public bool Scatter { get { return scatter; } }

        public bool LineWon { get { return count > 0; } }

        /// <summary>
        /// Credits this line pays at the bet of the last evaluation.
        /// </summary>
        public int Win { get { return win; } }

        /// <summary>
        /// A five of a kind, which the game announces with the win alert.
        /// </summary>
        internal bool WinAlert { get { return !scatter && count == SlotMatrix.Reels; } }

        /// <summary>
        /// The number of covered cells, i.e. the valid indexes of Won and Symbol.
        /// </summary>
        internal int CellCount { get { return won.Length; } }

        public bool Won(int index)
        {
            return won[index];
        }

        public SlotSymbol Symbol(int index)
        {
            return symbols[index];
        }

        public void ToSlotMap(ref int[,] map, bool clear)
        {
            if (clear)
                Array.Clear(map, 0, map.Length);

            for (int i = 0; i < won.Length; i++)
            {
                if (won[i])
                    map[cellReel[i], cellRow[i]] = 1;
            }
        }

        /// <summary>
        /// Won cells become 1, or 2 when they belong to a win-alert combination. A cell keeps the
        /// higher value when several lines mark it.
        /// </summary>
        public void ToAnimationMap(ref int[,] map, bool clear)
        {
            if (clear)
                Array.Clear(map, 0, map.Length);

            int value = WinAlert ? 2 : 1;
            for (int i = 0; i < won.Length; i++)
            {
                if (won[i] && map[cellReel[i], cellRow[i]] < value)
                    map[cellReel[i], cellRow[i]] = value;
            }
        }

        /// <summary>
        /// With keepHigher a previous result that pays at least as much as the new one is kept.
        /// </summary>
        internal void Evaluate(SlotMatrix matrix, int einsatz, bool feature, bool keepHigher)
        {
            SlotSymbol[] cells = new SlotSymbol[symbols.Length];
            for (int i = 0; i < cells.Length; i++)
                cells[i] = matrix.GetValues(cellReel[i], cellRow[i]);

            SlotSymbol newSymbol = SlotSymbol.Bonus;
            int newCount = 0;
            bool fromRight = false;

            if (scatter)
            {
                int scatters = 0;
                foreach (SlotSymbol cell in cells)
                {
                    if (cell == SlotSymbol.Bonus)
                        scatters++;
                }

                if (!feature && PARS.PayValue(SlotSymbol.Bonus, scatters) > 0)
                    newCount = scatters;
            }
            else
            {
                SlotSymbol leftSymbol;
                SlotSymbol rightSymbol;
                int left = CountFrom(cells, 0, 1, out leftSymbol);
                int right = CountFrom(cells, cells.Length - 1, -1, out rightSymbol);

                if (PARS.PayValue(rightSymbol, right) > PARS.PayValue(leftSymbol, left))
                {
                    newSymbol = rightSymbol;
                    newCount = right;
                    fromRight = true;
                }
                else if (PARS.PayValue(leftSymbol, left) > 0)
                {
                    newSymbol = leftSymbol;
                    newCount = left;
                }
            }

            if (keepHigher && LineWon && PARS.PayValue(winSymbol, count) >= PARS.PayValue(newSymbol, newCount))
                return;

            symbols = cells;
            winSymbol = newSymbol;
            count = newCount;
            win = PARS.Pay(newSymbol, newCount, einsatz);

            for (int i = 0; i < won.Length; i++)
            {
                if (count == 0)
                    won[i] = false;
                else if (scatter)
                    won[i] = cells[i] == SlotSymbol.Bonus;
                else
                    won[i] = fromRight ? i >= cells.Length - count : i < count;
            }
        }

        /// <summary>
        /// Counts the run of the outer symbol at start, the towers standing in for it. Bonus,
        /// Mystery and the towers themselves cannot lead a run.
        /// </summary>
        private static int CountFrom(SlotSymbol[] cells, int start, int step, out SlotSymbol symbol)
        {
            symbol = cells[start];
            if (symbol == SlotSymbol.Bonus || IsWild(symbol) || symbol == SlotSymbol.Mystery)
                return 0;

            int run = 1;
            for (int i = start + step; i >= 0 && i < cells.Length; i += step)
            {
                if (cells[i] != symbol && !IsWild(cells[i]))
                    break;
                run++;
            }
            return run;
        }

        private static bool IsWild(SlotSymbol symbol)
        {
            return symbol >= SlotSymbol.Tower1 && symbol <= SlotSymbol.Tower3;
        }
    }
}
