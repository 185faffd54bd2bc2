// Stand-in for Unity's Random: pseudo-random numbers with Unity's ranges (int max exclusive, float max inclusive).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random();

		/// <summary>
		/// value and float Range never reach 1 or max in this stub, unlike Unity, where both ends
		/// are inclusive.
		/// </summary>
		public static float value { get { return (float)s_Random.NextDouble(); } }

		public static float Range(float min, float max) { return min + (max - min) * (float)s_Random.NextDouble(); }
		public static int Range(int min, int max)
		{
			if (max == min) return min;
			if (max < min) return max + 1 + s_Random.Next(min - max);
			return s_Random.Next(min, max);
		}

	}
}
