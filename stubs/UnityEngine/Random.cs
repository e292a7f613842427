// Stand-in for Unity's Random: uniform numbers from one System.Random, which InitState seeds.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random source = new System.Random();

		public static void InitState(int seed)
		{
			source = new System.Random(seed);
		}

		// A number from 0 to 1, both included.
		public static float value
		{
			get { return (float)(source.Next(int.MaxValue) / (double)(int.MaxValue - 1)); }
		}

		// An integer from min included to max excluded; min itself when the range is empty.
		public static int Range(int min, int max)
		{
			return max > min ? source.Next(min, max) : min;
		}

		// A number from min to max, both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
