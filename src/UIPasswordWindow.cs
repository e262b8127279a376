using UnityEngine;

/// <summary>
/// Window asking for the password of a private game. Submitting the input joins the game with it.
/// </summary>

public class UIPasswordWindow : MonoBehaviour
{
	static UIPasswordWindow mInst;
	static int mChannelID = 0;
	static string mMapName;

	public UIPanel window;
	public UIInput input;

	void Awake () { mInst = this; }
	void OnDestroy () { if (mInst == this) mInst = null; }

	/// <summary>
	/// Ask for the password of this channel.
	/// </summary>

	static public void Show (int channelID, string mapName)
	{
		mChannelID = channelID;
		mMapName = mapName;

		if (mInst != null)
		{
			mInst.input.value = "";
			UIWindow.Show(mInst.window);
			mInst.input.isSelected = true;
		}
	}

	/// <summary>
	/// Input's submit event: join the channel with the typed password.
	/// </summary>

	public void OnSubmit ()
	{
		string pass = input.value;
		input.value = "";
		input.isSelected = false;
		UIWindow.GoBack();

		if (!string.IsNullOrEmpty(pass) && TNManager.isConnected)
		{
			GameManager.gameType = GameManager.GameType.Multiplayer;
			TNManager.JoinChannel(mChannelID, mMapName, false, 1, pass);
		}
	}
}
