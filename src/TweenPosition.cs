/*
 * Moves an object's local position in a straight line from where it stood when Begin was called to
 * a target position, following the tweener's factor.
 */
using UnityEngine;

/// <summary>
/// Tween the object's local position.
/// </summary>

public class TweenPosition : UITweener
{
	public UnityEngine.Vector3 from;
	public UnityEngine.Vector3 to;
	Transform mTrans;
	/// <summary>
	/// Cached transform.
	/// </summary>
	public UnityEngine.Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	/// <summary>
	/// Tween's current value.
	/// </summary>
	public UnityEngine.Vector3 position { get { return cachedTransform.localPosition; } set { cachedTransform.localPosition = value; } }

	protected override void OnUpdate (float factor, bool isFinished)
	{
		// Factor 0 gives from and factor 1 gives to; for example, 0.25 between (0,0,0) and (4,0,0)
		// gives (1,0,0).
		cachedTransform.localPosition = from * (1f - factor) + to * factor;
	}
    static public TweenPosition Begin(GameObject go, float duration, UnityEngine.Vector3 pos)
	{
		var comp = UITweener.Begin<TweenPosition>(go, duration);
		// Begins from the current position, so starting again mid-move continues without a jump.
		comp.from = comp.position;
		comp.to = pos;

		if (duration <= 0f)
		{
			// With no duration, the tween samples its end state at once and then disables itself.
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

}
