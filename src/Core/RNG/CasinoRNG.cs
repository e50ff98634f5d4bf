/*
 * Static wrappers around one shared MersenneTwister. GetNumber and GetNumberRange return the same
 * draw, and GetNumberRangeF divides the integer by 100, so a draw of 45 becomes 0.45.
 */
using System.Collections.Generic;

namespace VALLALIN.Core.RNG
{
	public class CasinoRNG
	{
		private static MersenneTwister rand = new MersenneTwister();

		private static List<int> cache = new List<int>();

		public static int GetNumber(int min, int max)
		{
			return rand.Next(min, max);
		}

		public static int GetNumberRange(int min, int max)
		{
			return rand.Next(min, max);
		}

		public static float GetNumberRangeF(int min, int max)
		{
			return rand.Next(min, max) / 100f;
		}

		public static int GetNumber()
		{
			return rand.Next();
		}
	}
}
