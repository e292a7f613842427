// Stand-in for NGUI's UITweener: once played, Update drives the factor from 0 to 1 over duration,
// samples it through the ease method into OnUpdate, and at the end calls the onFinished delegates.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	public Method method = Method.Linear;
	public float duration = 1f;
	public GameObject eventReceiver { get; set; }
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	bool mPlaying;

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.PlayForward();
		return comp;
	}

	public void PlayForward()
	{
		mPlaying = true;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		mFactor = 0f;
		Sample(0f, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		switch (method)
		{
			case Method.EaseIn:
				factor = factor * factor;
				break;
			case Method.EaseOut:
				factor = 1f - (1f - factor) * (1f - factor);
				break;
			case Method.EaseInOut:
				factor = factor * factor * (3f - 2f * factor);
				break;
		}
		OnUpdate(factor, isFinished);
	}

	void Update()
	{
		if (!mPlaying)
			return;
		mFactor = duration > 0f ? Mathf.Min(1f, mFactor + Time.deltaTime / duration) : 1f;
		bool finished = mFactor >= 1f;
		Sample(mFactor, finished);
		if (!finished)
			return;
		mPlaying = false;
		enabled = false;
		if (onFinished == null)
			return;
		// a delegate may replace or clear the list
		foreach (EventDelegate d in onFinished.ToArray())
			d.Execute();
	}
}
