using UnityEngine;

/// <summary>
/// Simple game summary screen.
/// </summary>

public class UISummaryScreen : MonoBehaviour
{
	/// <summary>
	/// Only the most recently awoken instance is reachable through Show.
	/// </summary>
	static UISummaryScreen mInstance;

	public Animation anim;

	void Awake () { mInstance = this; }
	void OnDestroy () { mInstance = null; }

	/// <summary>
	/// Start playing the summary animation.
	/// </summary>

	static public void Show ()
	{
		// Does nothing if no summary screen exists.
		if (mInstance != null)
			ActiveAnimation.Play(mInstance.anim, null, AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterReverse);
	}
}
