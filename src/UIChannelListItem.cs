/*
 * Fills one channel row from the server's channel list and joins that channel on click. Set splits
 * the data string on newlines. Four parts carry the version, the info and two map details, while
 * three parts are treated as version 100 with the info first. OnClick opens the password window
 * for locked channels and shows a message box for versions outside 130 to UIVersion.version.
 * Otherwise it joins the channel.
 */
using UnityEngine;

/// <summary>
/// Attached to a button prefab that represents a single multiplayer channel.
/// </summary>

[RequireComponent(typeof(UIButton))]
public class UIChannelListItem : MonoBehaviour
{
	public UILabel infoLabel;
	public UILabel playerLabel;
	public UILabel mapLabel;

	[HideInInspector] public int id = 0;
	[HideInInspector] public bool isValid = false;
	[HideInInspector] public int version = 0;

	string mMapName;
	UIButton mButton;
	bool mPass = false;
	bool mDefaultSet = false;
	Color mDefaultColor = Color.white;

	void Awake () { mButton = GetComponent<UIButton>(); }

	void OnClick ()
	{
		if (TNManager.isConnected)
		{
			if (mPass)
			{
				UIPasswordWindow.Show(id, mMapName);
			}
			else if (version < 130 || version > UIVersion.version)
			{
				UIMessageBox.Show(Localization.Get("Version Mismatch"),
					string.Format(Localization.Get("Version Mismatch Info"), version, UIVersion.version));
			}
			else
			{
				mButton.isEnabled = false;
				GameManager.gameType = GameManager.GameType.Multiplayer;
				TNManager.JoinChannel(id, mMapName, false, 1, null);
			}
		}
	}

	public void Set (int players, int limit, bool pass, bool persistent, string mapName, string data)
	{
		var parts = data.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

		// The map label's first color is saved once, so later calls can restore it after painting
		// it red.
		if (!mDefaultSet)
		{
			mDefaultSet = true;
			mDefaultColor = mapLabel.color;
		}

		// Any other part count leaves the row and isValid as they were.
		if (parts.Length == 4)
		{
			int.TryParse(parts[0], out version);
			mPass = pass;
			mMapName = mapName;
			infoLabel.text = parts[1];
			playerLabel.text = players + "/" + limit;

			if (version >= 130 && version <= UIVersion.version)
			{
				mapLabel.text = parts[2] + " - " + mapName.ToString() + " (" + parts[3] + ")";
				mapLabel.color = pass ? Color.red : mDefaultColor;
			}
			else
			{
				mapLabel.text = string.Format(Localization.Get("Version"), version);
				mapLabel.color = Color.red;
			}
			// A full channel, with players equal to limit, disables the button.
			mButton.isEnabled = (players < limit);
			isValid = true;
		}
		else if (parts.Length == 3)
		{
			version = 100;
			mPass = pass;
			mMapName = mapName;
			infoLabel.text = parts[0];
			mapLabel.text = string.Format(Localization.Get("Version"), version);
			mapLabel.color = Color.red;
			playerLabel.text = players + "/" + limit;
			mButton.isEnabled = (players < limit);
			isValid = true;
		}
	}
}
