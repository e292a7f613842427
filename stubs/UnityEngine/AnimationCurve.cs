// Stand-in for Unity's AnimationCurve and Keyframe: a curve through keys, evaluated in straight lines
// between them and flat before the first and after the last. With no keys it is 0.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
			Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
			{
				return 0f;
			}
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe p = keys[i - 1];
					Keyframe q = keys[i];
					return p.value + (q.value - p.value) * (time - p.time) / (q.time - p.time);
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
