// Stand-in for Unity's Mathf: float maths as the game calls it (RoundToInt rounds half to even, as
// Unity's does).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Log(float f, float p) { return (float)Math.Log(f, p); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Max(params float[] values)
		{
			float result = values.Length > 0 ? values[0] : 0f;
			foreach (float v in values)
			{
				result = Max(result, v);
			}
			return result;
		}

		public static int Max(params int[] values)
		{
			int result = values.Length > 0 ? values[0] : 0;
			foreach (int v in values)
			{
				result = Max(result, v);
			}
			return result;
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static float InverseLerp(float a, float b, float value)
		{
			return a != b ? Clamp01((value - a) / (b - a)) : 0f;
		}

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		/// <summary>
		/// Internal in this stub, so game scripts cannot call it, unlike Unity, where Mathf.Clamp01
		/// is public.
		/// </summary>
		internal static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}
	}
}
