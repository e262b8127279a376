using UnityEngine;

/// <summary>
/// Button that opens up the upgrade screen.
/// </summary>

[RequireComponent(typeof(UIButton))]
public class UIUpgradeButton : MonoBehaviour
{
	UIButton mButton;
	bool mKeepChecking = false;
	float mNextCheck = 0f;

	void Awake () { mButton = GetComponent<UIButton>(); }
	/// <summary>
	/// Below access level 2 an upgrade is still possible; at level 2 or higher the button is
	/// disabled.
	/// </summary>
	void OnEnable() { mButton.isEnabled = PlayerProfile.accessLevel < 2; }
	void OnDisable () { mKeepChecking = false; }

	/// <summary>
	/// Open up a web page where the user can go pay.
	/// </summary>

	void OnClick ()
	{
		// Google builds buy in-app regardless of the internet permission.
		if (UIVersion.marketplace == UIVersion.Marketplace.AndroidGoogle)
		{
			IAP.BuyFullVersion();
		}
		else if (PlayerProfile.allowedToAccessInternet)
		{
			// With internet allowed, Amazon opens its store; the others save, then open the web page.
			if (UIVersion.marketplace == UIVersion.Marketplace.AndroidAmazon)
			{
				Application.OpenURL("http://www.amazon.com/dp/B00CA3C1N4");
			}
			else
			{
				mButton.isEnabled = false;
				PlayerProfile.onSaveResult = OnSaveResult;
				PlayerProfile.SaveOnline();
			}
		}
		else
		{
			UIMessageBox.Show(Localization.Get("Internet 1"), Localization.Get("Internet 2"));
		}
	}

	/// <summary>
	/// Save completion callback.
	/// </summary>

	void OnSaveResult (bool success)
	{
		if (success)
		{
			// Update then polls the server every 3 s until the access level rises or the object is
			// disabled.
			mKeepChecking = true;
			Application.OpenURL("http://profile.example/up.php?id=" + PlayerProfile.uid);
		}
		else
		{
			// Re-enable the button so the user can try again.
			mButton.isEnabled = true;
			UIMessageBox.Show(Localization.Get("Error"), Localization.Get("Profile Error"));
		}
	}

	/// <summary>
	/// Stop the server checking as soon as the profile becomes upgraded.
	/// </summary>

	void OnAccessLevelChanged ()
	{
		if (PlayerProfile.accessLevel > 1)
		{
			mButton.isEnabled = false;
			mKeepChecking = false;
		}
	}

	/// <summary>
	/// Check to see if the profile has been updated.
	/// </summary>

	void Update ()
	{
		if (mKeepChecking && mNextCheck < Time.time)
		{
			// At most one check per 3 seconds of game time.
			mNextCheck = Time.time + 3f;
			PlayerProfile.instance.PerformServerCheck();
		}
	}
}
