// Stand-in for NGUI's tweens: UITweener moves a value from "from" to "to" over "duration"
// seconds (after "delay") with the engine's frames, forward or in reverse, then disables
// itself and runs onFinished. TweenPosition/Scale/Rotation/Alpha/Color/Height apply the value.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens wait out the delay, then move a 0..1 factor by frame time over duration each frame, ease
/// it, and apply it through OnUpdate; at the end the tween disables itself and runs onFinished with
/// current set to it, restored afterwards.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }

	public static UITweener current;

	public Method method = Method.Linear;
	public float duration = 1f;
	public float delay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float factor;
	float direction = 1f;
	float waited;

	public void Play() { Play(true); }

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		waited = 0f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void ResetToBeginning()
	{
		factor = direction > 0f ? 0f : 1f;
		waited = 0f;
		Sample(factor);
	}

	public void AddOnFinished(EventDelegate.Callback call) { onFinished.Add(new EventDelegate(call)); }
	public void SetOnFinished(EventDelegate del) { onFinished.Clear(); onFinished.Add(del); }

	protected void Awake() { CaptureCurrent(); }

	protected void Update()
	{
		if (waited < delay) { waited += Time.deltaTime; return; }
		factor += direction * (duration > 0f ? Time.deltaTime / duration : 1f);
		bool done = direction > 0f ? factor >= 1f : factor <= 0f;
		factor = Mathf.Clamp01(factor);
		Sample(factor);
		if (!done) return;
		enabled = false;
		UITweener previous = current;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = previous; }
	}

	void Sample(float f)
	{
		float t = f;
		switch (method)
		{
			case Method.EaseIn: t = t * t; break;
			case Method.EaseOut: t = 1f - (1f - t) * (1f - t); break;
			case Method.EaseInOut: t = t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t); break;
			case Method.BounceIn: t = 1f - Bounce(1f - t); break;
			case Method.BounceOut: t = Bounce(t); break;
		}
		OnUpdate(t);
	}

	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	// Starts "from" and "to" at the target's present value, so a tween nobody set up moves nothing.
	protected abstract void CaptureCurrent();

	// The widget on this object, if any (none is added).
	protected UIWidget Widget()
	{
		UIWidget[] ws = GetComponents<UIWidget>();
		return ws.Length > 0 ? ws[0] : null;
	}
	protected abstract void OnUpdate(float t);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	protected override void CaptureCurrent() { from = to = transform.localPosition; }
	protected override void OnUpdate(float t) { transform.localPosition = Vector3.LerpUnclamped(from, to, t); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	protected override void CaptureCurrent() { from = to = transform.localScale; }
	protected override void OnUpdate(float t) { transform.localScale = Vector3.LerpUnclamped(from, to, t); }
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;
	protected override void CaptureCurrent() { from = to = transform.localEulerAngles; }
	protected override void OnUpdate(float t) { transform.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(from, to, t)); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	protected override void CaptureCurrent()
	{
		UIWidget w = Widget();
		if (w != null) from = to = w.alpha;
	}
	protected override void OnUpdate(float t)
	{
		UIWidget w = Widget();
		if (w != null) w.alpha = Mathf.LerpUnclamped(from, to, t);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	protected override void CaptureCurrent()
	{
		UIWidget w = Widget();
		if (w != null) from = to = w.color;
	}
	protected override void OnUpdate(float t)
	{
		UIWidget w = Widget();
		if (w != null) w.color = Color.LerpUnclamped(from, to, t);
	}
}

public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;
	protected override void CaptureCurrent()
	{
		UIWidget w = Widget();
		if (w != null) from = to = w.height;
	}
	protected override void OnUpdate(float t)
	{
		UIWidget w = Widget();
		if (w != null) w.height = Mathf.RoundToInt(Mathf.LerpUnclamped(from, to, t));
	}
}
