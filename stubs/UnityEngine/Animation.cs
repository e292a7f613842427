// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and AnimationEvent: nothing
// moves; Play and CrossFade make the named state the one playing, and each state keeps its time and
// speed. The default clip plays when the object goes active (playAutomatically). As a clip's time runs
// with the frames, each event it passes calls its function on the object's scripts; a clip that does
// not loop stops at its end.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
	}

	// A placeholder clip: no frames, only the length and events the scene data gives it.
	public class AnimationClip : Object
	{
		public float length { get; internal set; }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}

	public class AnimationState
	{
		public string name;
		public float time;
		public float speed = 1f;
		internal AnimationClip clip;

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}
	}

	public class Animation : Behaviour
	{
		internal static readonly List<Animation> playing = new List<Animation>();
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public WrapMode wrapMode { get; set; }
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;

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
					state.clip = clip != null && clip.name == name ? clip : null;
					states[name] = state;
				}
				return state;
			}
		}

		public bool Play(string animation)
		{
			CrossFade(animation, 0f);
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
			if (!playing.Contains(this))
			{
				playing.Add(this);
			}
		}

		// The object went active: the default clip starts from its beginning.
		internal void Activated()
		{
			if (playAutomatically && clip != null)
			{
				Play(clip.name);
			}
		}

		// A frame's time for the clips playing on active objects: the clip ends (unless it loops), then
		// the events passed call their functions.
		internal static void Advance(float deltaTime)
		{
			playing.RemoveAll(a => a.destroyed || a.current == null);
			foreach (Animation a in playing.ToArray())
			{
				AnimationState state = a.current;
				if (!a.isEnabled || !a.gameObject.activeInHierarchy || state.clip == null)
				{
					continue;
				}
				float from = state.time;
				state.time += deltaTime * state.speed;
				bool end = state.time >= state.length && a.wrapMode != WrapMode.Loop;
				if (end)
				{
					a.current = null;
				}
				foreach (AnimationEvent e in state.clip.events)
				{
					if (e.time >= from && (e.time < state.time || end))
					{
						a.gameObject.SendMessage(e.functionName, null, SendMessageOptions.RequireReceiver);
					}
				}
			}
		}
	}
}
