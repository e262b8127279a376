using UnityEngine;
using TNet;

/// <summary>
/// Stack of windows: showing one hides the current window and remembers it, going back shows it again.
/// Attached to a button, a click shows its window (or goes back when it has none).
/// </summary>

public class UIWindow : MonoBehaviour
{
	static UIPanel mCurrent;
	static List<UIPanel> mHistory = new List<UIPanel>();

	/// <summary>
	/// Window this button opens (none: the button goes back).
	/// </summary>

	public UIPanel window;

	/// <summary>
	/// Window currently shown.
	/// </summary>

	static public UIPanel current { get { return mCurrent; } }

	/// <summary>
	/// Hide the current window and show this one.
	/// </summary>

	static public void Show (UIPanel window)
	{
		if (window == null || mCurrent == window) return;

		if (mCurrent != null)
		{
			mHistory.Add(mCurrent);
			NGUITools.SetActive(mCurrent.gameObject, false);
		}
		mCurrent = window;
		NGUITools.SetActive(window.gameObject, true);
	}

	/// <summary>
	/// Hide the current window and show the previous one again.
	/// </summary>

	static public void GoBack ()
	{
		if (mCurrent != null) NGUITools.SetActive(mCurrent.gameObject, false);
		mCurrent = null;

		// Windows destroyed by a level load are skipped
		while (mCurrent == null && mHistory.size > 0)
		{
			mCurrent = mHistory[mHistory.size - 1];
			mHistory.RemoveAt(mHistory.size - 1);
		}
		if (mCurrent != null) NGUITools.SetActive(mCurrent.gameObject, true);
	}

	void OnClick ()
	{
		if (window != null) Show(window);
		else GoBack();
	}
}
