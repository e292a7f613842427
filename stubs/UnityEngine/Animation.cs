// Stand-in for Unity's legacy Animation, AnimationState and AnimationClip: nothing moves; Play and
// CrossFade make the named state the one playing, and each state keeps its time and speed.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
	}

	public class AnimationState
	{
		public string name;
		public float time;
		public float speed = 1f;

		// A placeholder clip has no frames.
		public float length
		{
			get { return 0f; }
		}
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public WrapMode wrapMode { get; set; }

		// The state playing now, or null.
		internal AnimationState current;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state))
				{
					state = new AnimationState();
					state.name = name;
					states[name] = state;
				}
				return state;
			}
		}

		public bool Play(string animation)
		{
			current = this[animation];
			current.time = 0f;
			return true;
		}

		public void CrossFade(string animation)
		{
			CrossFade(animation, 0.3f);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			current = this[animation];
		}
	}
}
