// Stand-in for the NGUI UI library (tweens, SpringPosition, ActiveAnimation): a small working replacement
// written from how the game calls it; the motions really run over the engine's frames.

using System.Collections.Generic;
using UnityEngine;
using AnimationOrTween;

/// <summary>
/// Base of the tweens: runs from 0 to 1 over duration (after delay), eased, then fires onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// Easing.
	/// </summary>
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	/// <summary>
	/// Easing of the tween.
	/// </summary>
	public Method method = Method.Linear;

	/// <summary>
	/// Curve applied after the easing (none when null).
	/// </summary>
	public AnimationCurve animationCurve;

	/// <summary>
	/// Seconds before the tween starts moving.
	/// </summary>
	public float delay = 0f;

	/// <summary>
	/// Seconds the tween takes.
	/// </summary>
	public float duration = 1f;

	/// <summary>
	/// Run on real (unscaled) time.
	/// </summary>
	public bool ignoreTimeScale = true;

	/// <summary>
	/// Stronger easing.
	/// </summary>
	public bool steeperCurves = false;

	/// <summary>
	/// Called when the tween reaches its end.
	/// </summary>
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mTime = 0f;

	void Update ()
	{
		mTime += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (mTime < delay) return;
		float f = (duration > 0f) ? Mathf.Clamp01((mTime - delay) / duration) : 1f;
		Sample(f);

		if (f >= 1f)
		{
			mTime = 0f;
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	/// <summary>
	/// Apply the eased factor.
	/// </summary>
	void Sample (float f)
	{
		float h = 0.5f * Mathf.PI;
		if (method == Method.EaseIn) f = steeperCurves ? 1f - Mathf.Cos(h * f * f) : 1f - Mathf.Cos(h * f);
		else if (method == Method.EaseOut) f = steeperCurves ? Mathf.Sin(h * (1f - (1f - f) * (1f - f))) : Mathf.Sin(h * f);
		else if (method == Method.EaseInOut) f = 0.5f - 0.5f * Mathf.Cos(Mathf.PI * f);
		if (animationCurve != null) f = animationCurve.Evaluate(f);
		OnUpdate(f);
	}

	/// <summary>
	/// Set the value for the factor (0 = from, 1 = to).
	/// </summary>
	protected abstract void OnUpdate (float factor);

	/// <summary>
	/// The object's tween of type T (added if missing), restarted with the duration.
	/// </summary>
	static protected T Prepare<T> (GameObject go, float duration) where T : UITweener
	{
		T tw = go.GetComponent<T>();
		if (tw == null) tw = go.AddComponent<T>();
		tw.duration = duration;
		tw.mTime = 0f;
		tw.enabled = true;
		return tw;
	}
}

/// <summary>
/// Tweens the local position.
/// </summary>
public class TweenPosition : UITweener
{
	/// <summary>
	/// Start and end positions.
	/// </summary>
	public Vector3 from, to;

	protected override void OnUpdate (float f) { transform.localPosition = from * (1f - f) + to * f; }

	/// <summary>
	/// Move the object's local position from where it is to pos.
	/// </summary>
	static public TweenPosition Begin (GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tw = Prepare<TweenPosition>(go, duration);
		tw.from = go.transform.localPosition;
		tw.to = pos;
		return tw;
	}
}

/// <summary>
/// Tweens the local scale.
/// </summary>
public class TweenScale : UITweener
{
	/// <summary>
	/// Start and end scales.
	/// </summary>
	public Vector3 from, to;

	protected override void OnUpdate (float f) { transform.localScale = from * (1f - f) + to * f; }

	/// <summary>
	/// Scale the object from its scale to scale.
	/// </summary>
	static public TweenScale Begin (GameObject go, float duration, Vector3 scale)
	{
		TweenScale tw = Prepare<TweenScale>(go, duration);
		tw.from = go.transform.localScale;
		tw.to = scale;
		return tw;
	}
}

/// <summary>
/// Tweens the widget's colour.
/// </summary>
public class TweenColor : UITweener
{
	/// <summary>
	/// Start and end colours.
	/// </summary>
	public Color from, to;

	protected override void OnUpdate (float f)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, f);
	}

	/// <summary>
	/// Fade the widget's colour from its colour to color.
	/// </summary>
	static public TweenColor Begin (GameObject go, float duration, Color color)
	{
		TweenColor tw = Prepare<TweenColor>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		tw.from = (w != null) ? w.color : Color.white;
		tw.to = color;
		return tw;
	}
}

/// <summary>
/// Tweens the alpha of the widget, or else of the panel, on its object.
/// </summary>
public class TweenAlpha : UITweener
{
	/// <summary>
	/// Start and end alphas.
	/// </summary>
	public float from = 1f, to = 1f;

	/// <summary>
	/// Current alpha of the widget or panel.
	/// </summary>
	float value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.alpha;
			UIPanel p = GetComponent<UIPanel>();
			return (p != null) ? p.alpha : 1f;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.alpha = value;
			UIPanel p = GetComponent<UIPanel>();
			if (w == null && p != null) p.alpha = value;
		}
	}

	protected override void OnUpdate (float f) { value = Mathf.Lerp(from, to, f); }

	/// <summary>
	/// Fade the alpha from its value to alpha.
	/// </summary>
	static public TweenAlpha Begin (GameObject go, float duration, float alpha)
	{
		TweenAlpha tw = Prepare<TweenAlpha>(go, duration);
		tw.from = tw.value;
		tw.to = alpha;
		return tw;
	}
}

/// <summary>
/// Moves the local position toward a target each frame, stopping when near.
/// </summary>
public class SpringPosition : MonoBehaviour
{
	/// <summary>
	/// Target local position.
	/// </summary>
	public Vector3 target = Vector3.zero;

	/// <summary>
	/// How fast the position closes in.
	/// </summary>
	public float strength = 10f;

	/// <summary>
	/// Run on real (unscaled) time.
	/// </summary>
	public bool ignoreTimeScale = false;

	void Update ()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		Transform t = transform;
		Vector3 pos = Vector3.Lerp(t.localPosition, target, 1f - (float)System.Math.Exp(-strength * dt));

		if ((pos - target).sqrMagnitude < 0.0001f)
		{
			pos = target;
			enabled = false;
		}
		t.localPosition = pos;
	}

	/// <summary>
	/// Spring the object's local position to pos.
	/// </summary>
	static public SpringPosition Begin (GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>
/// Plays an Animation forward or in reverse; a whole play lasts half a second (real time).
/// </summary>
public class ActiveAnimation : MonoBehaviour
{
	/// <summary>
	/// Called when the animation reaches its end.
	/// </summary>
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	const float mLength = 0.5f;
	float mPos = 0f;
	int mDir = -1;
	bool mPlaying = false;
	DisableCondition mDisable;

	/// <summary>
	/// Play the animation in the direction.
	/// </summary>
	static public ActiveAnimation Play (Animation anim, Direction dir)
	{
		return Play(anim, null, dir, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
	}

	/// <summary>
	/// Play the animation in the direction (Toggle: opposite of the last one). EnableThenPlay activates an
	/// inactive object first (otherwise an inactive object gives null); DisableAfterReverse deactivates it when
	/// a reverse play ends.
	/// </summary>
	static public ActiveAnimation Play (Animation anim, string clipName, Direction dir, EnableCondition enable, DisableCondition disable)
	{
		if (anim == null) return null;
		GameObject go = anim.gameObject;

		if (!go.activeInHierarchy)
		{
			if (enable != EnableCondition.EnableThenPlay) return null;
			NGUITools.SetActive(go, true);
			if (!go.activeInHierarchy) return null;
		}

		ActiveAnimation aa = go.GetComponent<ActiveAnimation>();
		if (aa == null) aa = go.AddComponent<ActiveAnimation>();
		int d = (dir == Direction.Toggle) ? -aa.mDir : (int)dir;
		if (!aa.mPlaying) aa.mPos = (d > 0) ? 0f : 1f;
		aa.mDir = d;
		aa.mDisable = disable;
		aa.mPlaying = true;
		aa.enabled = true;
		anim.Play();
		return aa;
	}

	void Update ()
	{
		if (!mPlaying) return;
		mPos += mDir * Time.unscaledDeltaTime / mLength;
		if (mPos > 0f && mPos < 1f) return;

		mPos = Mathf.Clamp01(mPos);
		mPlaying = false;
		EventDelegate.Execute(onFinished);
		if (!mPlaying && mDir < 0 && mDisable == DisableCondition.DisableAfterReverse) NGUITools.SetActive(gameObject, false);
	}
}
