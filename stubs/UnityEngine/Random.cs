// Part of the Unity engine stand-in: the engine's random numbers.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random s_Random = new System.Random();

		// Both ends included, as in the engine.
		public static float Range(float min, float max) => min + (max - min) * (float)s_Random.NextDouble();

		// The upper end is excluded; an empty range answers min.
		public static int Range(int min, int max) => max > min ? s_Random.Next(min, max) : min;

		public static float RandomRange(float min, float max) => Range(min, max);
		public static int RandomRange(int min, int max) => Range(min, max);
	}
}
