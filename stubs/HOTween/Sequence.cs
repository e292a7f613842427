// Stand-in for HOTween's Sequence (Holoville.HOTween): tweeners placed on one timeline, each setting
// its end values when its own time has run; a Restart loop puts them back to their start values.
using System.Collections.Generic;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		readonly List<KeyValuePair<float, Tweener>> items = new List<KeyValuePair<float, Tweener>>();
		readonly List<Tweener> reached = new List<Tweener>();

		public Sequence(SequenceParms parms)
		{
			loops = parms.loops;
			loopType = parms.loopType;
		}

		public float Append(Tweener t)
		{
			Insert(duration, t);
			return duration;
		}

		public void Insert(float time, Tweener t)
		{
			// the tweener runs as part of the sequence from now on, not on its own
			HOTween.Stop(t);
			items.Add(new KeyValuePair<float, Tweener>(time, t));
			if (time + t.Duration > duration)
				duration = time + t.Duration;
		}

		internal IEnumerable<Tweener> TweenersOf(object target)
		{
			foreach (KeyValuePair<float, Tweener> item in items)
			{
				if (item.Value.target == target)
					yield return item.Value;
			}
		}

		protected override void Reached(float loopTime)
		{
			foreach (KeyValuePair<float, Tweener> item in items)
			{
				if (item.Key + item.Value.Duration <= loopTime && !reached.Contains(item.Value))
				{
					item.Value.Apply(false);
					reached.Add(item.Value);
				}
			}
		}

		protected override void EndLoop(int loopNumber, bool more)
		{
			Reached(duration);
			if (!more)
				return;
			for (int i = items.Count - 1; i >= 0; i--)
				items[i].Value.Apply(true);
			reached.Clear();
		}
	}
}
