using UnityEngine;

/// <summary>
/// Status line: shows a message in a colour, then hides it after a while unless asked to stay.
/// </summary>

public class UIStatus : MonoBehaviour
{
	static UIStatus mInst;

	public UILabel label;
	public float duration = 5f;

	float mHideTime = 0f;

	void Awake ()
	{
		mInst = this;
		label.enabled = false;
	}

	void OnDestroy () { if (mInst == this) mInst = null; }

	/// <summary>
	/// Show the message with a sound, hiding it after a while.
	/// </summary>

	static public void Show (string text, Color color) { Show(text, color, true, true); }

	/// <summary>
	/// Show the message; 'playSound' plays the notification sound, 'autoHide' hides it after a while
	/// (otherwise it stays until hidden).
	/// </summary>

	static public void Show (string text, Color color, bool playSound, bool autoHide)
	{
		if (mInst == null) return;

		mInst.label.text = text;
		mInst.label.color = color;
		mInst.label.enabled = true;
		mInst.mHideTime = autoHide ? Time.realtimeSinceStartup + mInst.duration : 0f;

		if (playSound && GamePrefabs.instance != null && GamePrefabs.instance.notifySound != null)
			NGUITools.PlaySound(GamePrefabs.instance.notifySound);
	}

	/// <summary>
	/// Hide the message.
	/// </summary>

	static public void Hide ()
	{
		if (mInst == null) return;
		mInst.label.enabled = false;
		mInst.mHideTime = 0f;
	}

	void Update ()
	{
		if (mHideTime != 0f && mHideTime < Time.realtimeSinceStartup) Hide();
	}
}
