// Stand-in for UnityEngine's Random (maths), written for this project: only what src calls.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		// Reseeds the generator so a run (or a test) can be repeated exactly.
		public static void InitState(int seed) { rng = new System.Random(seed); }

		// A float in [0, 1], both ends included.
		public static float value => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

		// minInclusive..maxExclusive; equal bounds give min; reversed bounds give a value in (max, min].
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive) return (int)(minInclusive + NextLong((long)maxExclusive - minInclusive));
			if (minInclusive > maxExclusive) return (int)(minInclusive - NextLong((long)minInclusive - maxExclusive));
			return minInclusive;
		}

		// Both ends included.
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = rng.NextDouble() * 2.0 * Math.PI;
				double radius = Math.Sqrt(value);
				return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
			}
		}

		static long NextLong(long exclusiveMax) => rng.NextInt64(exclusiveMax);
	}
}
