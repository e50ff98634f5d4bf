using System;

namespace VALLALIN.Core.RNG
{
    /// <summary>
    /// MT19937 generator with the Next() and Next(min, max) contract of System.Random: max is
    /// exclusive and ranges are reduced without modulo bias. Calls are serialised, because
    /// CasinoRNG shares one instance between all callers.
    /// </summary>
    public class MersenneTwister
    {
        private const int N = 624;
        private const int M = 397;
        private const uint MatrixA = 0x9908b0dfU;
        private const uint UpperMask = 0x80000000U;
        private const uint LowerMask = 0x7fffffffU;

        private uint[] mt = new uint[N];
        private int mti;
        private object sync = new object();

        public MersenneTwister()
        {
            long ticks = DateTime.Now.Ticks;
            Seed((uint)ticks ^ (uint)(ticks >> 32) ^ (uint)Environment.TickCount);
        }

        /// <summary>
        /// A value from 0 up to int.MaxValue - 1.
        /// </summary>
        public int Next()
        {
            lock (sync)
            {
                uint value;
                do
                {
                    value = NextUInt() >> 1;
                }
                while (value == int.MaxValue);

                return (int)value;
            }
        }

        /// <summary>
        /// A value from minValue up to maxValue - 1; minValue when both are equal.
        /// </summary>
        public int Next(int minValue, int maxValue)
        {
            if (minValue > maxValue)
                throw new ArgumentOutOfRangeException("minValue", "minValue must not exceed maxValue.");

            long range = (long)maxValue - minValue;
            if (range <= 1)
                return minValue;

            lock (sync)
            {
                // Draws below 2^32 mod range are rejected, so every remainder is equally likely.
                uint range32 = (uint)range;
                uint threshold = (uint)(0x100000000UL % range32);
                uint value;
                do
                {
                    value = NextUInt();
                }
                while (value < threshold);

                return (int)(minValue + (long)(value % range32));
            }
        }

        private void Seed(uint seed)
        {
            mt[0] = seed;
            for (mti = 1; mti < N; mti++)
                mt[mti] = 1812433253U * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
        }

        private uint NextUInt()
        {
            if (mti >= N)
                Twist();

            uint y = mt[mti++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680U;
            y ^= (y << 15) & 0xefc60000U;
            y ^= y >> 18;
            return y;
        }

        private void Twist()
        {
            for (int k = 0; k < N; k++)
            {
                uint y = (mt[k] & UpperMask) | (mt[(k + 1) % N] & LowerMask);
                mt[k] = mt[(k + M) % N] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
            }
            mti = 0;
        }
    }
}
