using UnityEngine;

/// <summary>
/// Opens up the upgrade screen.
/// </summary>

public class UIUpgradeWindow : MonoBehaviour
{
	/// <summary>
	/// Static so that Show works without a reference; the last window to awake is the one used.
	/// </summary>
	static UIPanel mPanel;

	public UIPanel panel;

	/// <summary>
	/// Initialization.
	/// </summary>

	void Awake () { mPanel = panel; }
	void OnDestroy () { mPanel = null; }

	/// <summary>
	/// Show the upgrade window.
	/// </summary>

	static public void Show ()
	{
		if (mPanel != null) UIWindow.Show(mPanel);
	}

	/// <summary>
	/// If the profile gets upgraded by any chance, switch back to the main display.
	/// </summary>

	void OnAccessLevelChanged ()
	{
		// Goes back only if this panel is the current window, so other screens aren't popped.
		if (UIWindow.current == panel && PlayerProfile.accessLevel > 1)
			UIWindow.GoBack();
	}
}
