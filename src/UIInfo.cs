using UnityEngine;

/// <summary>
/// Information area with a title and a text (the selected card's name and description).
/// </summary>

public class UIInfo : MonoBehaviour
{
	static UIInfo mInst;

	public UILabel title;
	public UILabel text;

	void Awake () { mInst = this; }
	void OnDestroy () { if (mInst == this) mInst = null; }

	/// <summary>
	/// Show the title and text.
	/// </summary>

	static public void Show (string title, string text)
	{
		if (mInst == null) return;
		mInst.title.text = title;
		mInst.text.text = text;
		mInst.title.enabled = true;
		mInst.text.enabled = true;
	}
}
