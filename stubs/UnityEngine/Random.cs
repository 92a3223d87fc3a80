// Stand-in for the Unity engine's Random: seedable, uniform.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random sRandom = new System.Random(0);

		internal static void InitState(int seed) { sRandom = new System.Random(seed); }

		public static float value { get { return (float)sRandom.NextDouble(); } }

		// Both ends inclusive for floats.
		public static float Range(float min, float max) { return min + (float)sRandom.NextDouble() * (max - min); }

		// max is exclusive for ints; min when max is not above it.
		public static int Range(int min, int max) { return max > min ? sRandom.Next(min, max) : min; }
	}
}
