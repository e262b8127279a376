/*
 * Keeps an arrow turned from one star system toward another, and plays its attached animation
 * forward to reveal it or backward to hide it. Show and Hide drive a four-state machine. TweenDone
 * is registered as a one-shot finish callback on each animation and settles the in-between states
 * into Shown or Hidden. Update re-aims the arrow every frame with a real-time slerp, so it follows
 * systems that move.
 */
using UnityEngine;

/// <summary>
/// Arrow animation script. Instantiate when you want the arrow to start pointing from one star system to another.
/// </summary>

[RequireComponent(typeof(Animation))]
public class Arrow : MonoBehaviour
{
	/// <summary>
	/// Showing and Hiding mean an animation is still playing, and only TweenDone moves them on to
	/// Shown or Hidden.
	/// </summary>
	enum State { Hidden, Showing, Shown, Hiding }

	State mState;
	Quaternion mTargetRot;
	Transform mTrans;
	StarSystem mFrom, mTo;

	void Awake ()
	{
		mTrans = transform;
	}

	/// <summary>
	/// Aims only in the horizontal plane. If the two systems nearly coincide, the old rotation is
	/// kept, because LookRotation needs a non-zero direction.
	/// </summary>
	void UpdateTargetRot ()
	{
		if (mFrom != null && mTo != null)
		{
			Vector3 v = mTo.position - mFrom.position;
			v.y = 0f;

			if (v.sqrMagnitude < 0.001f) return;
			mTargetRot = Quaternion.LookRotation(v);
		}
	}

	public void Show (StarSystem from, StarSystem to)
	{
		mFrom = from;
		mTo = to;
		UpdateTargetRot();

		if (mState == State.Hidden)
		{
			if (GamePrefabs.instance.redirectSound != null)
				NGUITools.PlaySound(GamePrefabs.instance.redirectSound);

			// Snaps straight to the target rotation when appearing from hidden, so the arrow does
			// not swing in from a stale heading.
			mTrans.rotation = mTargetRot;
			mState = State.Showing;
			ActiveAnimation aa = ActiveAnimation.Play(animation, null, AnimationOrTween.Direction.Forward,
				AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterReverse);
			if (aa != null) EventDelegate.Add(aa.onFinished, TweenDone, true);
		}
		else if (mState == State.Hiding)
		{
			if (GamePrefabs.instance.redirectSound != null)
				NGUITools.PlaySound(GamePrefabs.instance.redirectSound);

			mState = State.Showing;
			// Toggle reverses the hide animation that is still playing, so the arrow grows back
			// from its current point instead of restarting.
			ActiveAnimation aa = ActiveAnimation.Play(animation, null, AnimationOrTween.Direction.Toggle,
				AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterReverse);
			if (aa != null) EventDelegate.Add(aa.onFinished, TweenDone, true);
		}
	}

	public void Hide ()
	{
		// Outside play mode, or without an animation, nothing happens; in the Hidden and Hiding
		// states the call also has no effect.
		if (animation == null || !Application.isPlaying) return;

		if (mState == State.Shown)
		{
			if (GamePrefabs.instance != null && GamePrefabs.instance.defendSound != null)
				NGUITools.PlaySound(GamePrefabs.instance.defendSound);

			mState = State.Hiding;
			ActiveAnimation aa = ActiveAnimation.Play(animation, null, AnimationOrTween.Direction.Reverse,
				AnimationOrTween.EnableCondition.DoNothing, AnimationOrTween.DisableCondition.DisableAfterReverse);
			if (aa != null) EventDelegate.Add(aa.onFinished, TweenDone, true);
		}
		else if (mState == State.Showing)
		{
			if (GamePrefabs.instance != null && GamePrefabs.instance.defendSound != null)
				NGUITools.PlaySound(GamePrefabs.instance.defendSound);

			mState = State.Hiding;
			ActiveAnimation aa = ActiveAnimation.Play(animation, null, AnimationOrTween.Direction.Toggle,
				AnimationOrTween.EnableCondition.DoNothing, AnimationOrTween.DisableCondition.DisableAfterReverse);
			if (aa != null) EventDelegate.Add(aa.onFinished, TweenDone, true);
		}
	}

	void TweenDone ()
	{
		if (mState == State.Showing) mState = State.Shown;
		else if (mState == State.Hiding) mState = State.Hidden;
	}

	void Update ()
	{
		UpdateTargetRot();
		// A factor of 12 times real frame time closes a fixed share of the remaining angle each
		// frame; at 60 fps that is 12/60 = 0.2 of the gap.
		mTrans.rotation = Quaternion.Slerp(mTrans.rotation, mTargetRot, GameTime.realDelta * 12f);
	}
}
