// Stand-in for NGUI's tweens (UITweener, TweenScale, TweenAlpha, TweenPosition): they run in Update over the engine's frames and then call onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public static UITweener current;

	public float duration = 1f;
	public float delay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDelayLeft = -1f;

	public float tweenFactor
	{
		get { return mFactor; }
	}

	public void ResetToBeginning()
	{
		mFactor = 0f;
		mDelayLeft = -1f;
		Sample(0f, false);
	}

	protected virtual void Update()
	{
		float delta = Time.deltaTime;
		if (mDelayLeft < 0f)
			mDelayLeft = delay;
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f)
				return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + delta / duration) : 1f;
		Sample(mFactor, mFactor >= 1f);
		if (mFactor >= 1f)
		{
			enabled = false;
			UITweener before = current;
			current = this;
			try
			{
				EventDelegate.Execute(onFinished);
			}
			finally
			{
				current = before;
			}
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// Starts (or restarts) a tween of type T on the object.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.mFactor = 0f;
		comp.mDelayLeft = -1f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

// Fades the object's panel or widget.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			return rect != null ? rect.alpha : 1f;
		}
		set
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect != null)
				rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}
