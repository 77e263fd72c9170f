// Stands in for UnityEngine.Random: a seedable xorshift128 generator, so a given seed always gives the same sequence.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		/// <summary>Fixed start seed so that runs of the same commands give the same results.</summary>
		private const int DefaultSeed = 0;

		private static int currentSeed;
		private static uint s0, s1, s2, s3;

		static Random()
		{
			InitState(DefaultSeed);
		}

		/// <summary>The seed last set; setting it restarts the sequence for that seed.</summary>
		[Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
		public static int seed
		{
			get { return currentSeed; }
			set { InitState(value); }
		}

		private static void InitState(int seedValue)
		{
			currentSeed = seedValue;
			s0 = (uint)seedValue;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		private static uint NextUInt()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		/// <summary>A float from 0 to 1, both included.</summary>
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
		}

		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>An int from min (included) to max (excluded); min when they are equal. If max is below min, from max (excluded) to min (included).</summary>
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return (int)(min + NextUInt() % (uint)((long)max - min));
			}
			if (min > max)
			{
				return (int)(min - NextUInt() % (uint)((long)min - max));
			}
			return min;
		}
	}
}
