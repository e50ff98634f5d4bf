/*
 * Checks the range rules of MersenneTwister.Next: over 2000 draws, Next(-3, 4) stays in -3..3 and
 * hits both ends, and Next() stays between 0 and int.MaxValue - 1. Equal bounds return that bound,
 * and a minimum above the maximum throws.
 */
using System;
using VALLALIN.Core.RNG;
using Xunit;

public class MersenneTwisterTests
{
    [Fact]
    public void NextStaysInRangeAndReachesBothEnds()
    {
        MersenneTwister random = new MersenneTwister();
        bool low = false;
        bool high = false;

        for (int i = 0; i < 2000; i++)
        {
            // The upper bound is exclusive, so Next(-3, 4) can give seven values, -3 through 3.
            int value = random.Next(-3, 4);
            Assert.InRange(value, -3, 3);
            low |= value == -3;
            high |= value == 3;
            Assert.InRange(random.Next(), 0, int.MaxValue - 1);
        }

        Assert.True(low && high);
        Assert.Equal(5, random.Next(5, 5));
        Assert.Throws<ArgumentOutOfRangeException>(() => random.Next(2, 1));
    }
}
