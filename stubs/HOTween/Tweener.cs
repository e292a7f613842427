// Stand-in for HOTween's Tweener (Holoville.HOTween): sets the named properties or fields of its
// target (e.g. "localScale", "localPosition", "color") to their end values when a loop has run; a
// Yoyo loop that ends going back sets the start values.
using System.Collections.Generic;
using System.Reflection;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		internal readonly object target;
		List<KeyValuePair<string, object>> ends;
		readonly List<object> starts = new List<object>();

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			Set(duration, parms);
		}

		internal float Duration
		{
			get { return duration; }
		}

		public void ResetAndChangeParms(TweenType tweenType, float newDuration, TweenParms newParms)
		{
			Set(newDuration, newParms);
			Restart();
			HOTween.Run(this);
		}

		void Set(float newDuration, TweenParms parms)
		{
			duration = newDuration;
			loops = parms.loops;
			loopType = parms.loopType;
			onComplete = parms.onComplete;
			ends = parms.props;
			starts.Clear();
			foreach (KeyValuePair<string, object> p in ends)
				starts.Add(Access(p.Key, null));
		}

		protected override void EndLoop(int loopNumber, bool more)
		{
			Apply(loopType != LoopType.Restart && loopNumber % 2 == 0);
		}

		internal void Apply(bool atStart)
		{
			for (int i = 0; i < ends.Count; i++)
				Access(ends[i].Key, atStart ? starts[i] : ends[i].Value);
		}

		// Reads the member, or sets it when a value is given.
		object Access(string name, object value)
		{
			PropertyInfo p = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (p != null)
			{
				if (value != null)
					p.SetValue(target, value);
				return p.GetValue(target);
			}
			FieldInfo f = target.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
			if (value != null)
				f.SetValue(target, value);
			return f.GetValue(target);
		}
	}
}
