using UnityEngine;

/// <summary>
/// Simple script that disables the associated button if the user is not allowed to access internet.
/// </summary>

[RequireComponent(typeof(UIButton))]
public class UIWifiRequired : MonoBehaviour
{
	UIButton mButton;

	void Awake () { mButton = GetComponent<UIButton>(); }
	/// <summary>
	/// Checked only on enable, so a permission change applies the next time the button is shown.
	/// </summary>
	void OnEnable () { mButton.isEnabled = PlayerProfile.allowedToAccessInternet; }
}
