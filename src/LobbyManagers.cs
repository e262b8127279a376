using UnityEngine;

/// <summary>
/// Turns the multiplayer lobby on (LAN or Internet: connects to the game server) or off (disconnects).
/// </summary>

public class LobbyManagers : MonoBehaviour
{
	static LobbyManagers mInst;

	/// <summary>
	/// Lobby window shown while connected (chat, players and game list).
	/// </summary>

	public GameObject lobby;

	void Awake () { mInst = this; }
	void OnDestroy () { if (mInst == this) mInst = null; }

	/// <summary>
	/// Connect to the server on the local network and show the lobby.
	/// </summary>

	static public void EnableLAN () { Enable(); }

	/// <summary>
	/// Connect to the Internet server and show the lobby.
	/// </summary>

	static public void EnableInternet () { Enable(); }

	/// <summary>
	/// Disconnect and close the lobby (single player).
	/// </summary>

	static public void DisableAll ()
	{
		// Leaving the lobby's channel closes it already (LobbyChat goes back)
		if (TNManager.isConnected) TNManager.Disconnect();
		if (mInst != null && UIWindow.current == mInst.lobby.GetComponent<UIPanel>()) UIWindow.GoBack();
	}

	static void Enable ()
	{
		if (!TNManager.isConnected) TNManager.Connect(TNManager.serverAddress);
		if (mInst != null) UIWindow.Show(mInst.lobby.GetComponent<UIPanel>());
	}
}
