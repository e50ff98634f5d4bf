/*
 * Checks SlotMatrix and the PARS strips. Mystery cells are replaced by one symbol, and mystery
 * detection sees only visible cells. The wild row fills reel 2 with towers, generated matrices
 * match their strips, and the strip data keeps its placement rules. Matrices come from
 * PayLinesTests.Matrix, and PARS is initialised for 5 reels and 3 rows before use.
 */
using VALLALIN.Logic;
using Xunit;

public class SlotMatrixTests
{
    private static PARS Pars()
    {
        PARS pars = new PARS();
        pars.Initialize(5, 3);
        return pars;
    }

    [Fact]
    public void ApplyMysteryTurnsEveryMysteryIntoOneSymbol()
    {
        SlotMatrix matrix = PayLinesTests.Matrix("M AM QJT KA N");
        // Reel 4 shows only row 0, so this Mystery lies outside the visible cells, yet
        // ApplyMystery still replaces it.
        matrix.SetValue(4, 2, SlotSymbol.Mystery);

        Assert.True(matrix.HasMystery(false));
        SlotSymbol symbol = matrix.ApplyMystery();

        // The chosen symbol lies between Cap and Nine in the enum.
        Assert.InRange(symbol, SlotSymbol.Cap, SlotSymbol.Nine);
        Assert.Equal(symbol, matrix.GetValues(0, 0));
        Assert.Equal(symbol, matrix.GetValues(1, 1));
        Assert.Equal(symbol, matrix.GetValues(4, 2));
        Assert.False(matrix.HasMystery(false));
    }

    [Fact]
    public void HasMysteryLooksAtVisibleCellsOnly()
    {
        SlotMatrix matrix = PayLinesTests.Matrix("A KQ JMT KA N");
        // Passing true ignores the Mystery at reel 2, row 1 that false finds.
        Assert.True(matrix.HasMystery(false));
        Assert.False(matrix.HasMystery(true));

        matrix = PayLinesTests.Matrix("A KQ JTN KA N");
        matrix.SetValue(0, 1, SlotSymbol.Mystery);
        // Reel 0 shows only row 0, so a Mystery in its row 1 goes unseen.
        Assert.False(matrix.HasMystery(false));
    }

    [Fact]
    public void WildRowFillsReelTwoWithTheTower()
    {
        // S on both reel 0 and reel 4 sets WildFeature, while A in the same places does not.
        SlotMatrix matrix = PayLinesTests.Matrix("S KQ JTN KA S");
        Assert.True(matrix.WildFeature);

        matrix.ApplyWildRow();

        Assert.Equal(SlotSymbol.Tower1, matrix.GetValues(2, 0));
        Assert.Equal(SlotSymbol.Tower2, matrix.GetValues(2, 1));
        Assert.Equal(SlotSymbol.Tower3, matrix.GetValues(2, 2));
        Assert.False(PayLinesTests.Matrix("A KQ JTN KA A").WildFeature);
    }

    [Fact]
    public void GenerateStaysOnTheStrips()
    {
        PARS pars = Pars();
        SlotMatrix matrix = new SlotMatrix();

        for (int i = 0; i < 500; i++)
        {
            // Odd passes use the feature strips. There, reel 2 is not read from a strip but shows
            // Tower2 in row 1.
            bool feature = i % 2 == 1;
            matrix.Generate(pars, feature);
            for (int reel = 0; reel < 5; reel++)
            {
                if (feature && reel == 2)
                {
                    Assert.Equal(SlotSymbol.Tower2, matrix.GetValues(2, 1));
                    continue;
                }
                // The rows read the strip at index, index + 1 and index + 2, so StripSymbol is
                // called with positions past the strip's last index.
                int index = matrix.ReelIndex[reel];
                Assert.InRange(index, 0, pars.StripLength(reel, feature) - 1);
                for (int row = 0; row < 3; row++)
                    Assert.Equal(pars.StripSymbol(reel, index + row, feature), matrix.GetValues(reel, row));
            }
        }
    }

    [Fact]
    public void GenerateStripePutsTheStopsAtLengthAndNormalisesTheIndex()
    {
        PARS pars = Pars();
        // Starting at length + 2 on reel 1, the index is normalised to 2. The stripe starts 3
        // positions before it: stripe[0] is strip position -1 and stripe[15] is position 14.
        int length = pars.StripLength(1, false);
        int[] stripe = new int[16];
        int reelIndex = length + 2;

        pars.GenerateStripe(stripe, 1, 3, ref reelIndex, false);

        Assert.Equal(2, reelIndex);
        for (int i = 0; i < stripe.Length; i++)
            Assert.Equal((int)pars.StripSymbol(1, 2 - 3 + i, false), stripe[i]);
    }

    [Fact]
    public void StripsKeepTheirPlacementRules()
    {
        PARS pars = Pars();
        foreach (bool feature in new[] { false, true })
        {
            for (int reel = 0; reel < 5; reel++)
            {
                int length = pars.StripLength(reel, feature);
                for (int i = 0; i < length; i++)
                {
                    SlotSymbol symbol = pars.StripSymbol(reel, i, feature);
                    // No strip holds a Tower; towers appear only through ApplyWildRow and feature
                    // generation.
                    bool tower = symbol >= SlotSymbol.Tower1 && symbol <= SlotSymbol.Tower3;
                    Assert.True(symbol >= SlotSymbol.Bonus && symbol <= SlotSymbol.Mystery && !tower);
                    // Bonus sits only on reels 1 and 3 of the base strips, and Mystery only on
                    // base strips.
                    if (symbol == SlotSymbol.Bonus)
                        Assert.True(!feature && (reel == 1 || reel == 3));
                    if (symbol == SlotSymbol.Mystery)
                        Assert.False(feature);
                    if (symbol == SlotSymbol.Bonus || symbol == SlotSymbol.Mystery)
                    {
                        // At most one Bonus shows per reel, and a tall Mystery never meets another.
                        Assert.NotEqual(symbol, pars.StripSymbol(reel, i + 1, feature));
                        Assert.NotEqual(symbol, pars.StripSymbol(reel, i + 2, feature));
                    }
                }
            }
        }
    }
}
