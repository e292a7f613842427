/*
 * Shows a resource count that moves toward a target value over a number of steps, and animates the
 * icon with NGUI scale and color tweens. SetTargetValue adds steps, and each ValueTweenProgress
 * call moves a share of the remaining gap, landing on the target exactly on the last step. Pulse
 * gives a short additive flash, and FinalPulse plays a timed tween whose finish handler restores
 * normal sprite mode and a white color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResourceIndicator : MonoBehaviour
{
	[SerializeField]
	private TweenScale iconScaleTweener;
	[SerializeField]
	private TweenColor iconColorTweener;
	[SerializeField]
	protected Text label;
	[SerializeField]
	private Image icon;

	private int value;

	private int targetValue;
	private int stepsCount;

	public Transform target { get { return icon.transform; } }

	public void IconEnable(bool enable)
	{
		icon.enabled = enable;
	}

	void Awake()
	{
		iconScaleTweener.method = UITweener.Method.EaseInOut;
		iconScaleTweener.to = Vector3.one;
		// Each play shrinks the icon from 1.1 back to normal size.
		iconScaleTweener.from = Vector3.one * 1.1f;

		iconColorTweener.method = UITweener.Method.EaseInOut;
	}

	void OnEnable()
	{
		iconScaleTweener.PlayForward();
        iconScaleTweener.ResetToBeginning ();
        iconScaleTweener.PlayForward ();
		stepsCount = 0;
	}

	protected virtual void SetValue(int value)
	{
		this.value = value;
		if (label != null)
		{
			label.text = value.ToString();
		}
	}

	public virtual void SetTargetValue(int targetValue, int stepsCount)
	{
		this.targetValue = targetValue;
		// Steps add up, so a new target set before the last one is reached extends the remaining
		// count, while the target itself is replaced.
		this.stepsCount += stepsCount;
	}
	
	public virtual void ValueTweenProgress()
	{
		// For example, value 0, target 100 and 4 steps gives 25; the next call gives 75 / 3 = 25
		// again; the int cast drops fractions, and the last step sets the target exactly.
		float diff = Mathf.Abs(targetValue - value);
		var delta = diff/stepsCount;

		var newValue = (int)(targetValue <= value ? value - delta : value + delta);

		stepsCount--;
		if (stepsCount <= 0)
		{
			newValue = targetValue;
			stepsCount = 0;
		}

		SetValue(newValue);
	}

	public virtual void Pulse()
	{
		iconScaleTweener.duration = 0.1f;
		iconScaleTweener.ResetToBeginning();
		iconScaleTweener.PlayForward();
		Materials.ToggleSpriteMode(new [] { icon }, Materials.SpriteMode.Additive);
		iconColorTweener.from = Color.black;
		iconColorTweener.to = Color.white;
		iconColorTweener.duration = 0.1f;
		iconColorTweener.ResetToBeginning();
		iconColorTweener.PlayForward();
	}

	public virtual void ColorTweenerOnFinished()
	{
			Materials.ToggleSpriteMode(new [] { icon }, Materials.SpriteMode.Normal);
		iconColorTweener.onFinished = null;
		icon.color = Color.white;
	}	

	public void FinalPulse(float duration)
	{
			FinalPulseAnimation(duration);
	}

	public void FinalPulseAnimation(float duration)
	{
		iconScaleTweener.duration = duration;
		iconScaleTweener.ResetToBeginning();
		iconScaleTweener.PlayForward();

		iconColorTweener.duration = duration;
		// The finish handler is set anew on each call, and ColorTweenerOnFinished clears it so it
		// runs only once.
		iconColorTweener.onFinished = new List<EventDelegate> { new EventDelegate(ColorTweenerOnFinished) };
		iconColorTweener.from = icon.color;
		iconColorTweener.to = Color.white;
		iconColorTweener.ResetToBeginning();
		iconColorTweener.PlayForward();
	}

	public virtual void FinalPulse()
	{
		FinalPulse(0.2f);
	}
}
