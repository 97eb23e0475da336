// Stand-in for Unity's UnityEngine.Random (engine not available): random numbers from System.Random with Unity's ranges.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		/// <summary>Restarts the sequence from a seed, so runs repeat.</summary>
		public static void InitState(int seed) { rng = new System.Random(seed); }

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

		/// <summary>An int in [min, max): the maximum is excluded. Returns min when max is not above it.</summary>
		public static int Range(int minInclusive, int maxExclusive) =>
			maxExclusive > minInclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive;

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float minInclusive, float maxInclusive) =>
			minInclusive + (maxInclusive - minInclusive) * value;

	}
}
