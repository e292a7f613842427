/*
 * Moves an object's local position from a start point to a target, adding a decaying sine offset
 * on x and y, scaled by offset, for a springy look.
 */
using UnityEngine;

/// <summary>
/// Tween the object's local position.
/// </summary>
public class TweenDrop : UITweener
{
    private const float amplitude = 5f;
    public Vector3 from;
    public Vector3 to;
    public int offset;
    Transform mTrans;
    private const float TwoPi = Mathf.PI * 2;


    /// <summary>
    /// Cached transform.
    /// </summary>
    public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

    /// <summary>
    /// Tween's current value.
    /// </summary>
    public Vector3 position { get { return cachedTransform.localPosition; } set { cachedTransform.localPosition = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        var p = factor * 0.5f;
        // The 0.001 keeps the divisor above zero at factor 0.
        var a = factor + 0.001f;
        // At factor 0, s is 0; at factor 1, p is 0.5, giving 5 × 2^-5 × sin(π/1.001), about
        // 0.0005. The wobble therefore fades out near both ends.
        float s = amplitude * (Mathf.Pow(2, -10 * p) * Mathf.Sin(p * factor * TwoPi / a));
        // With offset 0, this reduces to a plain linear move from from to to.
        cachedTransform.localPosition = from * (1f - factor) + to * factor + new Vector3(s * offset, s * offset, 0);


    }

    static public TweenDrop Begin(GameObject go, float duration, Vector3 pos)
    {
        var comp = Begin<TweenDrop>(go, duration);
        comp.from = comp.position;
        comp.to = pos;

        // A zero or negative duration jumps straight to the target and turns the tween off.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
