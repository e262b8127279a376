// Stand-in for TNet's network manager (TNManager): a small working replacement of the client, written from how the game
// calls it. It talks to the in-process server stand-in (TNServer). Offline the player is its own host.

using System.IO;
using TNet;
using UnityEngine;

/// <summary>
/// Static access to the network state of the local player.
/// </summary>

static public class TNManager
{
	static bool mConnected = false;
	static bool mJoining = false;
	static bool mAdmin = false;
	static Channel mChannel;
	static Player mPlayer = new Player(1, "Guest");
	static TNet.List<Player> mOthers = new TNet.List<Player>();
	static Packet mPacket;
	static MemoryStream mStream;
	static BinaryWriter mWriter;

	static internal Channel channel { get { return mChannel; } }

	/// <summary>
	/// Whether connected to the server.
	/// </summary>

	static public bool isConnected { get { return mConnected; } }

	/// <summary>
	/// True offline, or when hosting the channel this player is in.
	/// </summary>

	static public bool isHosting { get { return !mConnected || (mChannel != null && mChannel.host == mPlayer); } }

	/// <summary>
	/// Whether this player is in a channel.
	/// </summary>

	static public bool isInChannel { get { return mChannel != null; } }

	/// <summary>
	/// True only while a joined channel's level is being loaded.
	/// </summary>

	static public bool isJoiningChannel { get { return mJoining; } }

	/// <summary>
	/// Whether the server accepted this player's admin key.
	/// </summary>

	static public bool isAdmin { get { return mAdmin; } }

	/// <summary>
	/// This player (its name is the profile's name, PlayerPrefs "Name", or "Guest").
	/// </summary>

	static public Player player
	{
		get
		{
			string s = PlayerPrefs.GetString("Name", "Guest");
			mPlayer.name = string.IsNullOrEmpty(s) ? "Guest" : s;
			return mPlayer;
		}
	}

	/// <summary>
	/// This player's id.
	/// </summary>

	static public int playerID { get { return mPlayer.id; } }

	/// <summary>
	/// This player's name.
	/// </summary>

	static public string playerName { get { return player.name; } }

	/// <summary>
	/// The other players in this player's channel.
	/// </summary>

	static public TNet.List<Player> players
	{
		get
		{
			mOthers.Clear();
			if (mChannel != null)
				for (int i = 0; i < mChannel.players.size; ++i)
					if (mChannel.players[i] != mPlayer) mOthers.Add(mChannel.players[i]);
			return mOthers;
		}
	}

	/// <summary>
	/// Id of the channel this player is in (0 if none).
	/// </summary>

	static public int channelID { get { return (mChannel != null) ? mChannel.id : 0; } }

	/// <summary>
	/// This player or a player in the same channel with this id (null if none).
	/// </summary>

	static public Player GetPlayer (int id)
	{
		if (id == mPlayer.id) return player;
		TNet.List<Player> list = players;
		for (int i = 0; i < list.size; ++i) if (list[i].id == id) return list[i];
		return null;
	}

	/// <summary>
	/// This player or a player in the same channel with this name (null if none).
	/// </summary>

	static public Player GetPlayer (string name)
	{
		if (name == playerName) return mPlayer;
		TNet.List<Player> list = players;
		for (int i = 0; i < list.size; ++i) if (list[i].name == name) return list[i];
		return null;
	}

	/// <summary>
	/// Address of the game server (setting TNET_SERVER; default 127.0.0.1:5127). The in-process stand-in answers instead.
	/// </summary>

	static public string serverAddress { get { return System.Environment.GetEnvironmentVariable("TNET_SERVER") ?? "127.0.0.1:5127"; } }

	/// <summary>
	/// The channels on the server (the lobby lists those with data).
	/// </summary>

	static public TNet.List<Channel> channels { get { return TNServer.channels; } }

	/// <summary>
	/// Data of this player's channel, set by its creator (null if none).
	/// </summary>

	static public string channelData { get { return (mChannel != null) ? mChannel.data : null; } }

	/// <summary>
	/// Connect to the server (the in-process stand-in answers any address).
	/// A banned name stays disconnected.
	/// </summary>

	static public void Connect (string address = null)
	{
		if (!mConnected && !TNServer.bans.Contains(playerName)) mConnected = true;
	}

	/// <summary>
	/// Leave the channel (OnNetworkLeaveChannel) and disconnect.
	/// </summary>

	static public void Disconnect ()
	{
		if (!mConnected) return;
		mConnected = false;
		mAdmin = false;
		LeaveChannel();
	}

	/// <summary>
	/// Join a channel, creating it if needed, and load its level.
	/// </summary>

	static public void JoinChannel (int channelID, string levelName) { JoinChannel(channelID, levelName, false, 65535, null); }

	/// <summary>
	/// Join a channel (created with these settings if it does not exist). The server refuses a wrong password, a closed
	/// or a full channel: OnNetworkJoinChannel(false, reason). Otherwise the previous channel is left, the level loads,
	/// the channel's saved calls run, then OnNetworkJoinChannel(true, null). The first player in a channel hosts it.
	/// </summary>

	static public void JoinChannel (int channelID, string levelName, bool persistent, int playerLimit, string password)
	{
		if (mChannel != null && mChannel.id == channelID) return;
		Channel ch = TNServer.FindChannel(channelID);
		string err = null;

		if (!mConnected) err = "Not connected";
		else if (ch != null)
		{
			if (ch.closed) err = "The channel is closed";
			else if (ch.players.size >= ch.playerLimit) err = "The channel is full";
			else if (!string.IsNullOrEmpty(ch.password) && ch.password != password) err = "Wrong password";
		}

		if (err != null)
		{
			TNServer.Broadcast("OnNetworkJoinChannel", false, err);
			return;
		}

		if (mChannel != null) TNServer.Leave(mPlayer, mChannel);
		if (ch == null) ch = TNServer.CreateChannel(channelID, levelName, password, playerLimit, persistent);
		if (string.IsNullOrEmpty(ch.level)) ch.level = levelName;
		ch.players.Add(mPlayer);
		mChannel = ch;

		if (!string.IsNullOrEmpty(ch.level))
		{
			mJoining = true;
			try { Application.LoadLevel(ch.level); }
			finally { mJoining = false; }
		}
		TNServer.Replay(ch, mPlayer);
		TNServer.Broadcast("OnNetworkJoinChannel", true, null);
	}

	/// <summary>
	/// Leave the current channel (OnNetworkLeaveChannel); the level stays loaded.
	/// </summary>

	static public void LeaveChannel ()
	{
		if (mChannel == null) return;
		TNServer.Leave(mPlayer, mChannel);
		mChannel = null;
		TNServer.Broadcast("OnNetworkLeaveChannel");
	}

	/// <summary>
	/// Remove a player from the hosted channel.
	/// </summary>

	static public void Kick (Player p) { TNServer.Kick(p); }

	/// <summary>
	/// Send a text to every other player connected to the server.
	/// </summary>

	static public void Notify (string text) { if (mConnected) TNServer.Notify(player, text); }

	/// <summary>
	/// Close the hosted channel to new players.
	/// </summary>

	static public void CloseChannel () { if (mChannel != null && isHosting) mChannel.closed = true; }

	/// <summary>
	/// Change the hosted channel's player limit.
	/// </summary>

	static public void SetPlayerLimit (int max) { if (mChannel != null && isHosting) mChannel.playerLimit = max; }

	/// <summary>
	/// Ask the server for admin rights with this key (granted only while connected and when the key is an admin key).
	/// </summary>

	static public void SetAdmin (string passKey) { mAdmin = mConnected && TNServer.IsAdmin(passKey); }

	/// <summary>
	/// Start a request to the server; write its content, then call EndSend.
	/// </summary>

	static public BinaryWriter BeginSend (Packet type)
	{
		mPacket = type;
		mStream = new MemoryStream();
		mWriter = new BinaryWriter(mStream);
		return mWriter;
	}

	/// <summary>
	/// Send the request started by BeginSend (nothing is sent offline).
	/// </summary>

	static public void EndSend ()
	{
		if (mStream == null) return;
		mWriter.Flush();
		byte[] data = mStream.ToArray();
		mStream = null;
		mWriter = null;
		if (mConnected) TNServer.Handle(mPacket, data);
	}

	/// <summary>
	/// Back to offline without notifications (TNServer.Reset).
	/// </summary>

	static internal void Reset ()
	{
		mConnected = false;
		mJoining = false;
		mAdmin = false;
		mChannel = null;
		mStream = null;
		mWriter = null;
	}
}
