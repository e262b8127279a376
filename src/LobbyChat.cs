using UnityEngine;
using TNet;

/// <summary>
/// This script should be attached to a chat area on the multiplayer selection screen.
/// </summary>

public class LobbyChat : TNBehaviour
{
	public UITextList chatList;
	public UITextList playerList;
	public UIInput input;

	void AddChatMsg (string text)
	{
		// NGUI color markup: grey text, and [-] restores the previous color.
		chatList.Add("[AAAAAA]" + text + "[-]");
	}

	protected override void OnEnable ()
	{
		base.OnEnable();
		// Subscribed here and removed in OnDisable. These must stay paired, or re-enabling would
		// deliver each notification more than once.
		GameManager.onNotify += OnNotify;
		UIEventListener.Get(chatList.gameObject).onClick = ChatAreaClick;

		// Joins channel 1 only when neither in nor joining a channel, so reopening the screen does
		// not rejoin.
		if (!TNManager.isInChannel && !TNManager.isJoiningChannel)
		{
			playerList.Clear();
			if (TNManager.isConnected)
			{
				AddChatMsg(Localization.Get("Connecting") + "...");
				TNManager.JoinChannel(1, null);
			}
			else AddChatMsg(Localization.Get("Not connected"));
		}
	}

	void OnDisable () { GameManager.onNotify -= OnNotify; }

	void OnNotify (int playerID, string msg) { chatList.Add(msg); }

	void OnNetworkJoinChannel (bool success, string msg)
	{
		if (success) AddChatMsg(Localization.Get("Joined Chat"));
		else AddChatMsg(Localization.Get("Warning") + ": " + msg);
		UpdatePlayerList();
	}

	void OnNetworkLeaveChannel ()
	{
		AddChatMsg(Localization.Get("Disconnected"));
		playerList.Clear();
		UIWindow.GoBack();
	}

	void OnNetworkPlayerJoin (TNet.Player p)
	{
		AddChatMsg(string.Format(Localization.Get("Player Joined"), p.name));
		UpdatePlayerList();
	}

	void OnNetworkPlayerLeave (TNet.Player p)
	{
		AddChatMsg(string.Format(Localization.Get("Player Left"), p.name));
		UpdatePlayerList();
	}

	void UpdatePlayerList ()
	{
		var pls = TNManager.players;
		var names = new List<string>();
		// The local player's name is added separately from TNManager.players.
		names.Add(TNManager.playerName);
		for (int i = 0; i < pls.size; ++i) names.Add(pls[i].name);
		names.Sort(CompareString);

		playerList.Clear();
		for (int i = 0; i < names.size; ++i) playerList.Add(names[i]);
	}
	
	/// <summary>
	/// string.CompareTo is culture-sensitive.
	/// </summary>
	static int CompareString (string a, string b) { return a.CompareTo(b); }

	public void OnSubmit ()
	{
		if (chatList != null)
		{
			// It's generally a good idea to strip out all symbols as we don't want user input to alter colors, add new lines, etc
			string text = NGUIText.StripSymbols(input.value);

			if (!string.IsNullOrEmpty(text))
			{
				// Target.All includes the sender, so the local copy of the message appears through
				// ChatMSG, not here.
				tno.Send("ChatMSG", Target.All, TNManager.playerID, text);
				input.value = "";
				input.isSelected = false;
			}
		}
	}

	// RFCs are used as a way to send the player's message, because RFCs can be buffered if needed.
	// Other messages, such as calling functions on the object, cannot be buffered.
	[RFC] void ChatMSG (int playerID, string text)
	{
		// Messages whose id GetPlayer cannot resolve are dropped.
		Player p = TNManager.GetPlayer(playerID); // Find the player
		
		if (p != null)
		{
			text = string.Format("[AAAAAA]{0}:[-] {1}", p.name, text);
			chatList.Add(text);
		}
	}

	public static void AdvertiseGame ()
	{
		if (TNManager.isConnected && TNManager.isHosting)
		{
			// Get the player count as well as the password setting (which adds a lock to the game)
			var mapName = Application.loadedLevelName;
			var players = PlayerPrefs.GetString("Players", "3");
			// Only whether a password is stored is advertised. The password itself never goes into
			// the link.
			var pass = !string.IsNullOrEmpty(PlayerPrefs.GetString("Password", string.Empty));
			var link = string.Format("[u][url={0}]{1}[/url][/u]", EncodeInfo(TNManager.channelID, mapName, pass), Localization.Get("Click to Join"));
			var header = Localization.Get(pass ? "New Private Game" : "New Public Game");

			GameManager.Notify(string.Format(header, TNManager.playerName, players, mapName) + " " + link);
		}
	}

	/// <summary>
	/// Encode the needed network data as a simple string. This string will be embedded within a clickable link we can use to join games.
	/// </summary>

	public static string EncodeInfo (int channelID, string mapName, bool pass)
	{
		// Produces "channel|map|pass", e.g. "12|Arena|False". A map name containing '|' splits
		// into more than three fields, and DecodeInfo rejects it.
		return string.Format("{0}|{1}|{2}", channelID, mapName, pass);
	}

	/// <summary>
	/// Decoding is the reverse of encoding -- take the embedded data and extract network information from it.
	/// </summary>

	public static bool DecodeInfo (string text, out int channelID, out string mapName, out bool pass)
	{
		// Outputs are reset first, so on any failure the caller gets 0, null and false.
		channelID = 0;
		mapName = null;
		pass = false;
		var temp = text.Split('|');
		if (temp.Length != 3) return false;

		// bool.TryParse accepts the "True"/"False" that bool formatting writes in EncodeInfo.
		if (int.TryParse(temp[0], out channelID) && bool.TryParse(temp[2], out pass))
		{
			mapName = temp[1];
			return true;
		}
		return false;
	}

	void ChatAreaClick (GameObject go)
	{
		// See if clicked URL is a valid game link
		var url = chatList.textLabel.GetUrlAtPosition(UICamera.lastHit.point);

		// If this is indeed a link, and it's a valid one...
		if (!string.IsNullOrEmpty(url))
		{
			// Ability assignment window must be shown first
			if (UIWindowSelector.abilityWindow != null && CardDeck.inventorySize == 0 && PlayerProfile.abilityPoints > 0)
			{
				// Any link click is blocked while the deck is empty and ability points remain
				// unspent.
				UIWindow.Show(UIWindowSelector.abilityWindow);
				return;
			}

			int channelID;
			string mapName;
			bool pass;

			if (DecodeInfo(url, out channelID, out mapName, out pass))
			{
				if (pass)
				{
					UIPasswordWindow.Show(channelID, mapName);
				}
				else
				{
					GameManager.gameType = GameManager.GameType.Multiplayer;
					TNManager.JoinChannel(channelID, mapName);
				}
			}
		}
	}
}
