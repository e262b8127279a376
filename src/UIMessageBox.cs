using UnityEngine;

/// <summary>
/// Message box window with a title and a text.
/// </summary>

public class UIMessageBox : MonoBehaviour
{
	static UIMessageBox mInst;

	public UIPanel window;
	public UILabel title;
	public UILabel text;

	void Awake () { mInst = this; }
	void OnDestroy () { if (mInst == this) mInst = null; }

	/// <summary>
	/// Show the message box.
	/// </summary>

	static public void Show (string title, string text)
	{
		if (mInst == null) return;
		mInst.title.text = title;
		mInst.text.text = text;
		UIWindow.Show(mInst.window);
	}
}
