// Stand-in for HOTween's tween settings (Holoville.HOTween): TweenParms, SequenceParms and the enums
// the game names. The ease does not change the end value and nothing looks tweens up by id, so both
// are accepted and not kept.
using System;
using System.Collections.Generic;

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseOutQuad, EaseInOutQuad, EaseOutBack }

	public enum LoopType { Restart, Yoyo, YoyoInverse }

	public enum TweenType { To }

	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal int loops = 1;
		internal LoopType loopType;
		internal Action onComplete;

		public TweenParms Prop(string propName, object endValue)
		{
			props.Add(new KeyValuePair<string, object>(propName, endValue));
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			return this;
		}

		public TweenParms Loops(int count, LoopType type)
		{
			loops = count;
			loopType = type;
			return this;
		}

		public TweenParms Id(string tweenId)
		{
			return this;
		}

		public TweenParms OnComplete(Action function)
		{
			onComplete = function;
			return this;
		}
	}

	public class SequenceParms
	{
		internal int loops = 1;
		internal LoopType loopType;

		public SequenceParms Loops(int count, LoopType type)
		{
			loops = count;
			loopType = type;
			return this;
		}
	}
}
