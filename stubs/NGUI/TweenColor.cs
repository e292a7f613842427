// Stand-in for NGUI's TweenColor: tweens the colour of the UI graphic (Image, Text) on its object
// from -> to.
using UnityEngine;
using UnityEngine.UI;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Color value
	{
		get { Graphic g = GetComponent<Graphic>(); return g ? g.color : to; }
		set { Graphic g = GetComponent<Graphic>(); if (g) g.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
