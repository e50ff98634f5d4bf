/*
 * Evaluates hand-built 9-cell matrices with PayLines.CalculateWinning at a bet of 10. The tests
 * check which numbered paths win, what they pay by PARS.Pay, and which cells are marked. Matrix
 * turns a short letter string into a SlotMatrix and is shared with PlayerLogicTests and
 * SlotMatrixTests; Evaluate wraps it with a fresh PayLines.
 */
using VALLALIN.Logic;
using Xunit;

public class PayLinesTests
{
    private const int Bet = 10;

    /// <summary>
    /// The 9 visible cells in Map order (reel by reel, rows top-down), one PARS letter each;
    /// spaces only separate the reels.
    /// </summary>
    internal static SlotMatrix Matrix(string cells)
    {
        cells = cells.Replace(" ", "");
        SlotMatrix matrix = new SlotMatrix();
        int index = 0;
        // Reels show 1, 2, 3, 2 and 1 cells, so the string must hold exactly 9 letters once the
        // spaces are removed; rows below these counts stay unset.
        int[] visible = { 1, 2, 3, 2, 1 };
        for (int reel = 0; reel < 5; reel++)
        {
            for (int row = 0; row < visible[reel]; row++)
                matrix.SetValue(reel, row, (SlotSymbol)"BCDRSAKQJTN123M".IndexOf(cells[index++]));
        }
        return matrix;
    }

    private static PayLines Evaluate(string cells)
    {
        PayLines lines = new PayLines();
        lines.Einsatz = Bet;
        lines.CalculateWinning(Matrix(cells), false);
        return lines;
    }

    [Fact]
    public void LeftToRightPaysOnEveryPathThroughTheCombination()
    {
        // Cap on reel 0, reel 1 row 0 and reel 2 row 0: paths 1 and 2 (reel 3 row 0 or 1).
        PayLines lines = Evaluate("C CQ CJT AK D");

        // GetWinLines numbers paths from 1, while the indexer is zero-based, so lines[0] is path
        // 1.
        Assert.Equal(new[] { 1, 2 }, lines.GetWinLines().ConvertAll(l => l.Line).ToArray());
        // Both paths pay three Caps, so the total is twice a single pay.
        Assert.Equal(2 * PARS.Pay(SlotSymbol.Cap, 3, Bet), lines.TotalWin);
        PayLine line = lines[0];
        Assert.True(line.Won(0) && line.Won(1) && line.Won(2));
        Assert.False(line.Won(3) || line.Won(4));
        // A three-Cap win raises no win alert and leaves WinType at -1.
        Assert.False(lines.WinAlert);
        Assert.Equal(-1, lines.WinType);
    }

    [Fact]
    public void RightToLeftPaysFromReelFour()
    {
        // Cap on reel 4, reel 3 row 0 and reel 2 row 1: paths 3 and 9 (reel 1 row 0 or 1).
        PayLines lines = Evaluate("A QK JCN CK C");

        Assert.Equal(new[] { 3, 9 }, lines.GetWinLines().ConvertAll(l => l.Line).ToArray());
        PayLine line = lines[2];
        Assert.Equal(PARS.Pay(SlotSymbol.Cap, 3, Bet), line.Win);
        Assert.False(line.Won(0) || line.Won(1));
        Assert.True(line.Won(2) && line.Won(3) && line.Won(4));
    }

    [Fact]
    public void ScattersPayAnywhereExceptInTheFeature()
    {
        PayLines lines = Evaluate("A BK QJT KB N");

        // Index 12, after the path lines, holds the scatter line.
        PayLine scatter = lines[12];
        Assert.True(scatter.Scatter && scatter.LineWon);
        Assert.Equal(1, lines.WinCount);
        Assert.Equal(2, lines.ScatterCount);
        Assert.Equal(PARS.Pay(SlotSymbol.Bonus, 2, Bet), scatter.Win);
        // Won takes a cell index in Map order. In "A BK QJT KB N" the Bonus letters sit at cells 1
        // and 7.
        Assert.True(scatter.Won(1) && scatter.Won(7));
        Assert.False(scatter.Won(0) || scatter.Won(2) || scatter.Won(6));

        // With Feature set, the same matrix yields no scatter and no win.
        lines.Feature = true;
        lines.CalculateWinning(Matrix("A BK QJT KB N"), false);
        Assert.Equal(0, lines.WinCount);
        Assert.Equal(0, lines.ScatterCount);
    }

    [Fact]
    public void OnlyTheHigherDirectionCountsOnALine()
    {
        // Path 1 holds Cap Cap Tower Ace Ace: three Caps from the left beat three Aces from the right.
        PayLines lines = Evaluate("C CQ 123 AK A");

        PayLine line = lines[0];
        Assert.Equal(PARS.Pay(SlotSymbol.Cap, 3, Bet), line.Win);
        Assert.Equal(SlotSymbol.Cap, line.Symbol(0));
        // The Tower on reel 2 is counted with the Caps, not the Aces.
        Assert.True(line.Won(2));
        Assert.False(line.Won(3) || line.Won(4));
        // Path 7 (reel 1 row 1 holds Queen) only has the Aces.
        Assert.Equal(PARS.Pay(SlotSymbol.Ace, 3, Bet), lines[6].Win);
    }

    [Fact]
    public void TowersSubstituteButMysteryNeverMatches()
    {
        // Path 1 runs Cap, Cap, Tower1, Cap, Cap, so the Tower completes five Caps.
        PayLines lines = Evaluate("C CQ 123 CK C");

        Assert.Equal(PARS.Pay(SlotSymbol.Cap, 5, Bet), lines[0].Win);
        Assert.True(lines.WinAlert);
        int[,] map = new int[5, 3];
        // ToAnimationMap fills a map indexed by reel and row. The Tower cell at reel 2, row 1 gets
        // 2, while the Queen at reel 1, row 1 stays 0.
        lines.ToAnimationMap(ref map);
        Assert.Equal(2, map[2, 1]);
        Assert.Equal(0, map[1, 1]);

        // Mysteries on reels 2 and 4 break the Cap runs in both directions, leaving no winning
        // line.
        Assert.Equal(0, Evaluate("C CQ MJT CK M").WinCount);
    }

    [Fact]
    public void KeepHigherKeepsAnEarlierWin()
    {
        PayLines lines = Evaluate("C CQ CJT AK D");

        // With true, a losing second matrix keeps the two earlier wins; with false, it replaces
        // them.
        lines.CalculateWinning(Matrix("A QK JTN AK D"), true);
        Assert.Equal(2, lines.WinCount);

        lines.CalculateWinning(Matrix("A QK JTN AK D"), false);
        Assert.Equal(0, lines.WinCount);
    }
}
