/*
 * Exports the player profile in two asynchronous steps: OnEnable saves the profile online,
 * OnSaveResult then sends a web request carrying the profile's uid, token and version, and
 * OnResult shows the returned ID and clears the local profile. The static mStarted flag keeps a
 * second enable from starting another export while one is pending, and the static mInst lets the
 * static callbacks reach this window's labels and button. Failures go through OnSaveResult(false),
 * which re-enables the button, resets the flag and shows an error.
 */
#region References
using UnityEngine;
using TNet;
#endregion

/// <summary>
/// Script responsible for exporting the current profile by saving it on the server, grabbing the ID and resetting the local profile.
/// </summary>

public class UIExportProfile : MonoBehaviour
{
    static UIExportProfile mInst = null;
    static bool mStarted = false;

    public UIPanel mainMenu;
    public UILabel label;
    public UILabel info;
    public UIButton button;

    void Awake () { mInst = this; }
    void OnDestroy () { mInst = null; }

    void OnEnable ()
    {
        if (mStarted) return;

        if (!PlayerProfile.allowedToAccessInternet)
        {
            label.text = string.Empty;
            info.text = string.Empty;
            button.isEnabled = true;
            UIWindow.GoBack();
            UIMessageBox.Show(Localization.Get("Internet 1"), Localization.Get("Internet 2"));
        }
        else if (PlayerProfile.accessLevel < 2)
        {
			// Reached when the access level is below 2: the window closes and the upgrade window
			// opens instead of exporting.
			label.text = string.Empty;
			info.text = string.Empty;
			UIWindow.GoBack();
            UIUpgradeWindow.Show();
        }
        else
        {
            button.isEnabled = false;
            mStarted = true;
            label.text = Localization.Get("Wait");
            info.text = string.Empty;
            // The callback is set before SaveOnline so that the save result reaches OnSaveResult.
            PlayerProfile.onSaveResult = OnSaveResult;
            PlayerProfile.SaveOnline();
        }
    }

    static void OnSaveResult (bool success)
    {
        if (success)
        {
            string url = "https://starlink.drararix.com/export.php?id={0}&token={1}&v={2}";
            url = string.Format(url, PlayerProfile.uid, PlayerProfile.token, UIVersion.version);
            GameWebRequest.Create(url, OnResult);
        }
        else
        {
            mInst.button.isEnabled = true;
            mStarted = false;
            if (UIWindow.current == mInst.GetComponent<UIPanel>()) UIWindow.GoBack();
            UIMessageBox.Show(Localization.Get("Error"), Localization.Get("Profile Error"));
        }
    }

    static void OnResult (bool success, object param, string data)
    {
        mStarted = false;

        if (mInst != null)
        {
            mInst.button.isEnabled = true;

            if (!success || string.IsNullOrEmpty(data))
            {
                OnSaveResult(false);
            }
            else
            {
                int val = 0;

                // The export only counts as done when the server answers with this profile's uid;
                // e.g. data "42" with uid 42 shows 42 and clears the profile, while any other
                // answer reports an error.
                if (int.TryParse(data, out val) && val == PlayerProfile.uid)
                {
                    mInst.label.text = val.ToString();
                    mInst.info.text = Localization.Get("Export Info");
                    PlayerProfile.Clear();
                }
                else
                {
                    OnSaveResult(false);
                }
            }
        }
    }
}
