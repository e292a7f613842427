// Stand-in for HOTween (Holoville.HOTween): the static tween API the game calls, run each frame by a
// hidden driver object. A tween sets its end values when its duration has run (no in-between values).
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTween : MonoBehaviour
	{
		static HOTween driver;
		static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener t = new Tweener(target, duration, parms);
			Run(t);
			return t;
		}

		public static int Kill(object target)
		{
			return running.RemoveAll(c => c is Tweener && ((Tweener)c).target == target);
		}

		public static List<Tweener> GetTweenersByTarget(object target, bool includeNestedInSequences)
		{
			List<Tweener> found = new List<Tweener>();
			foreach (ABSTweenComponent c in running)
			{
				Tweener t = c as Tweener;
				if (t != null && t.target == target)
					found.Add(t);
				Sequence s = c as Sequence;
				if (s != null && includeNestedInSequences)
					found.AddRange(s.TweenersOf(target));
			}
			return found;
		}

		internal static void Run(ABSTweenComponent c)
		{
			if (!running.Contains(c))
				running.Add(c);
			if (!driver)
			{
				GameObject go = new GameObject("HOTween");
				go.hideFlags = HideFlags.HideAndDontSave;
				driver = go.AddComponent<HOTween>();
			}
		}

		internal static void Stop(ABSTweenComponent c)
		{
			running.Remove(c);
		}

		void Update()
		{
			foreach (ABSTweenComponent c in running.ToArray())
			{
				if (running.Contains(c) && c.Tick(Time.deltaTime))
					running.Remove(c);
			}
		}
	}
}
