/*
 * Tests that drive the menu and the Small map through scripted commands (Load, Do, Wait) and check
 * lobby chat, in-game chat, the channel list and the shared galaxy through TNManager and TNServer
 * state. The small helpers read UI label text, look up factions by name, search the server's saved
 * calls, and turn the galaxy into comparable text. HostSmall is the common setup: a remote player,
 * Zoe, sits in the lobby while the local player hosts Small, and the advert she received is
 * returned from the log. GameChatColoursAndCommands sets the TNET_ADMIN_KEY environment variable
 * and clears it again in its finally block.
 */
using System;
using System.Text;
using TNet;
using UnityEngine;
using Xunit;

/// <summary>
/// Multiplayer features (lobby, in-game chat, the network game) through the start and the server stand-in, and their rules.
/// </summary>

public class MultiplayerTests : GameTest
{
	/// <summary>
	/// Returns the whole label of the named UITextList, with its lines joined by '\n', which LineOf
	/// splits on.
	/// </summary>
	string Lines (string list) { return Find(list).GetComponent<UITextList>().textLabel.text; }

	string Text (GameObject go, string child) { return go.transform.Find(child).GetComponent<UILabel>().text; }

	static GameFaction Faction (string name)
	{
		// Linear search by name that returns the first match, or null when no faction has that
		// name.
		for (int i = 0; i < GameFaction.list.size; ++i) if (GameFaction.list[i].name == name) return GameFaction.list[i];
		return null;
	}

	static bool Saved (uint uid, byte rfcID, string rfcName)
	{
		// A call matches only on uid, RFC id and name together, so a null rfcName matches only
		// calls saved without a name.
		List<Call> calls = TNServer.savedCalls;
		for (int i = 0; i < calls.size; ++i)
			if (calls[i].uid == uid && calls[i].rfcID == rfcID && calls[i].rfcName == rfcName) return true;
		return false;
	}

	/// <summary>Each star: uid, position, owner and the uids of its route ends.</summary>
	static string Galaxy ()
	{
		// Stars are sorted by uid so that two galaxies holding the same stars give the same text,
		// whatever order their list was built in.
		StarSystem[] stars = StarSystem.list.ToArray();
		Array.Sort(stars, delegate(StarSystem x, StarSystem y) { return x.tno.uid.CompareTo(y.tno.uid); });
		StringBuilder sb = new StringBuilder();

		foreach (StarSystem s in stars)
		{
			uint[] ends = new uint[s.routes.size];
			// Route ends are sorted too, so a star with routes to 7 and 3 gives "[3,7]". Positions
			// are printed with two decimals, e.g. "5 1.25,-3.00 2 [3,7]".
			for (int r = 0; r < ends.Length; ++r) ends[r] = s.routes[r].GetRemoteSystem(s).tno.uid;
			Array.Sort(ends);
			sb.AppendFormat("{0} {1:F2},{2:F2} {3} [{4}]\n", s.tno.uid, s.position.x, s.position.z, s.ownerID, string.Join(",", ends));
		}
		return sb.ToString();
	}

	/// <summary>1-based number of the first line of the text list that holds the text.</summary>
	int LineOf (string list, string text) { return Array.FindIndex(Lines(list).Split('\n'), l => l.Contains(text)) + 1; }

	/// <summary>Host a game on Small from the lobby; returns the advert that a remote player in the lobby received.</summary>
	string HostSmall (string restriction)
	{
		Load("Menu", "Seed", "1234", GameManager.restrictionKey, restriction);
		Do("click Internet Lobby");
		Wait(0.5f);
		// Zoe joins before the game is hosted so that she is in the lobby when the advert goes
		// out, and leaves afterwards.
		Do("join Zoe");
		Do("host Small");
		Do("leave Zoe");
		// The prefix "[TNet] Zoe receives: " is 21 characters long, which Substring(21) strips.
		// Anything but exactly one such line returns null, which fails the caller's comparison.
		string[] got = Array.FindAll(log.ToString().Split('\n'), l => l.StartsWith("[TNet] Zoe receives: "));
		return (got.Length == 1) ? got[0].Substring(21).TrimEnd() : null;
	}

	[Fact]
	public void LobbyChatPlayersAndGameLinks ()
	{
		Load("Menu");
		Do("click LAN Lobby");
		Wait(0.5f);
		Assert.Contains("You have joined the chat.", Lines("Lobby Lines"));

		Do("join Zed");
		Do("join Alice");
		Do("say Alice hello");
		Do("type Lobby Input hi");
		Do("leave Zed");
		string lines = Lines("Lobby Lines");
		Assert.Contains("Zed has joined.", lines);
		Assert.Contains("Alice:[-] hello", lines);
		Assert.Contains("Guest:[-] hi", lines);
		Assert.Contains("Zed has left.", lines);
		// Zed has left, so only Alice and the local player, named Guest, remain.
		Assert.Equal("Alice\nGuest", Lines("Lobby Players"));

		// Remote players' games are advertised through the server as links; before any card is chosen a link opens
		// the ability window
		Do("open Dave Large 4 secret");
		Do("open Erin Small Deathmatch Hard");
		// The link body is EncodeInfo's format: channel 2, map Large, and True for a password.
		Assert.Contains("Dave started a new private game for 3 players on Large. [u][url=2|Large|True]", Lines("Lobby Lines"));
		Assert.Contains("Alice receives: Dave started", log.ToString());
		Do("click Lobby Lines " + LineOf("Lobby Lines", "Dave started"));
		Assert.Same(UIWindowSelector.abilityWindow, UIWindow.current);
		Wait(0.1f);
		// Choosing a card here means the next click on the link goes on to the password window
		// instead.
		Do("click Bribe");
		Do("click Choose Ability");
		Do("click Done");

		// The password window refuses a wrong password; a line without a link does nothing
		Do("click Lobby Lines " + LineOf("Lobby Lines", "Dave started"));
		Do("type Password Input wrong");
		Assert.Contains("Warning: Wrong password", Lines("Lobby Lines"));
		Do("click Lobby Lines 1");
		Assert.Equal("Menu", Application.loadedLevelName);

		// The click joins the game on the line hit, under the rules of its host, not the player's own (None, Normal)
		Do("click Lobby Lines " + LineOf("Lobby Lines", "Erin started"));
		Assert.Equal("Small", Application.loadedLevelName);
		// Dave's game took channel 2, so Erin's is channel 3.
		Assert.Equal(3, TNManager.channelID);
		Assert.Equal(GameManager.GameType.Multiplayer, GameManager.gameType);
		Assert.Equal(GameManager.Restriction.Deathmatch, GameManager.restriction);
		Assert.Equal(GameManager.Challenge.Hard, GameManager.challenge);

		// Back in the menu the disconnect button disconnects and closes the lobby; choosing a lobby again rejoins its chat
		Load("Menu");
		Do("click Internet Lobby");
		Wait(0.1f);
		// The label is held before disconnecting because the lobby object is gone afterwards and
		// Find could no longer reach it.
		UILabel chat = Find("Lobby Lines").GetComponent<UITextList>().textLabel;
		Do("click Disconnect");
		Assert.False(TNManager.isConnected);
		Assert.Null(Find("Lobby"));
		Assert.EndsWith("Disconnected.[-]", chat.text);
		Do("click LAN Lobby");
		Wait(0.5f);
		Do("join Dan");
		Do("say Dan hey");
		// The reconnect ends with its own join line followed by Dan's two lines.
		Assert.EndsWith("You have joined the chat.[-]\n[AAAAAA]Dan has joined.[-]\n[AAAAAA]Dan:[-] hey", Lines("Lobby Lines"));
	}

	[Fact]
	public void GameChatColoursAndCommands ()
	{
		try
		{
			HostSmall("None");
			Do("join Alice");
			Do("join Bob");
			Do("join Carl");
			Do("click Faction 1");
			Do("take Bob Faction 2");
			Wait(0.5f);
			Do("say Alice hello");
			Do("say Bob yo");
			Do("type Chat Input hi");
			string lines = Lines("Chat Lines");
			Assert.Contains("[Alice]: hello", lines);
			// Players in a faction are shown inside a colour tag, while Alice, who has none, is
			// shown plain.
			Assert.Contains("[[3380FF]Bob[-]]: yo", lines);
			Assert.Contains("[[FF3333]Guest[-]]: hi", lines);

			// No admin key on the server: /admin does nothing, nor does /ban from a non-admin
			Do("type Chat Input /admin");
			Do("type Chat Input /ban Bob");
			Assert.False(TNManager.isAdmin);
			Assert.NotNull(TNManager.GetPlayer("Bob"));

			// Once a key is set, /admin with no argument makes the local player admin, and /admin
			// with an argument adds that key on the server.
			Environment.SetEnvironmentVariable("TNET_ADMIN_KEY", "test-key");
			Do("type Chat Input /admin");
			Assert.True(TNManager.isAdmin);
			Do("type Chat Input /admin second-key");
			Assert.True(TNServer.IsAdmin("second-key"));
			Do("type Chat Input /ban Bob");
			Assert.Null(TNManager.GetPlayer("Bob"));
			// A ban removes the player from the channel, records the name and empties the faction
			// the player had taken.
			Assert.True(TNServer.bans.Contains("Bob"));
			Assert.Equal(0, Faction("Faction 2").players.size);

			Do("type Chat Input /kick Nobody");
			// A kick naming nobody leaves the player count at 2.
			Assert.Equal(2, TNManager.players.size);
			Do("type Chat Input /kick Carl");
			Assert.Null(TNManager.GetPlayer("Carl"));
			Assert.NotNull(TNManager.GetPlayer("Alice"));

			Do("type Chat Input /close");
			// Execute returns false because /close refuses further joins.
			Assert.False(Program.Execute("join Dan"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("TNET_ADMIN_KEY", null);
		}
	}

	[Fact]
	public void HostSharesTheGalaxyWithALaterPlayer ()
	{
		// A game without a password is advertised with False as its flag.
		Assert.Equal("Guest started a new game for 3 players on Small. [u][url=2|Small|False]Click to join[/url][/u]", HostSmall("None"));
		Do("join Alice");
		Do("join Bob");
		Do("take Bob Faction 2");
		Wait(0.5f);
		Assert.Equal(new int[] { TNManager.GetPlayer("Bob").id }, Faction("Faction 2").players.ToArray());
		Player alice = TNManager.GetPlayer("Alice");
		// Alice joined after hosting and was sent RFC 20 on the galaxy object directly.
		Assert.Contains(TNServer.sent.ToArray(), c => c.to == alice && c.uid == LevelBuilder.galaxyID && c.rfcID == 20);
		Do("leave Bob");
		Assert.Equal(0, Faction("Faction 2").players.size);

		// Positions, routes, AI, ownership and stats are saved calls of the channel
		Assert.True(Saved(LevelBuilder.galaxyID, 20, null));
		Assert.True(Saved(LevelBuilder.hyperspaceID, 19, null));
		Assert.True(Saved(LevelBuilder.factionID, 21, null));
		Assert.True(Saved(LevelBuilder.factionID + 1, 16, null));
		Assert.True(Saved(LevelBuilder.galaxyID, 0, "SetValid"));
		// Snapshot taken while hosting, compared after rejoining as a client.
		string galaxy = Galaxy();
		Assert.Equal(15, StarSystem.list.size);

		// The host leaves (Alice hosts now) and joins again from the lobby's channel list: the saved calls rebuild it
		Do("click Exit");
		Assert.Equal("Menu", Application.loadedLevelName);
		Do("click Internet Lobby");
		Wait(0.1f);
		// The Host field still shows Guest, read from the channel data that was set when the game
		// was hosted.
		Assert.Equal("Guest", Text(Find("Channel 2"), "Host"));
		Do("click Channel 2");
		Wait(0.5f);
		Assert.Equal("Small", Application.loadedLevelName);
		Assert.False(TNManager.isHosting);
		// The rebuilt galaxy must match the snapshot star for star, including positions, owners
		// and route ends.
		Assert.Equal(galaxy, Galaxy());
	}

	[Fact]
	public void ChannelClosesWhenTheClockPassesTheTimeLimitThreshold ()
	{
		HostSmall("None");
		Do("click Faction 1");
		UILabel left = Find("Time Left").GetComponent<UILabel>();
		// At 310 s before the limit the clock label is hidden and joins are still accepted. After
		// 20 s more, which is 290 s before the limit, the label shows and the channel is closed,
		// so the threshold falls between the two.
		EngineLoop.Run(GameManager.timeLimit - 310f, 1f);
		Assert.False(left.enabled);
		Assert.True(Program.Execute("join Alice"));
		EngineLoop.Run(20f, 1f);
		Assert.True(left.enabled);
		Assert.True(TNServer.FindChannel(TNManager.channelID).closed);
		Assert.False(Program.Execute("join Bob"));
	}

	[Fact]
	public void GameLinksEncodeAndDecode ()
	{
		int id;
		string map;
		bool pass;
		Assert.Equal("12|Small|True", LobbyChat.EncodeInfo(12, "Small", true));
		Assert.True(LobbyChat.DecodeInfo(LobbyChat.EncodeInfo(7, "Large", false), out id, out map, out pass));
		Assert.Equal(7, id);
		Assert.Equal("Large", map);
		Assert.False(pass);

		// Empty, too few or too many fields, a non-numeric id and a flag that is not a bool must
		// each fail. Failure also resets map to null and pass to false.
		foreach (string bad in new string[] { "", "12|Small", "12|Sm|all|True", "x|Small|True", "12|Small|maybe" })
		{
			Assert.False(LobbyChat.DecodeInfo(bad, out id, out map, out pass), bad);
			Assert.Null(map);
			Assert.False(pass);
		}
	}

	[Fact]
	public void ChannelListItemsFollowTheirChannelData ()
	{
		// Channel data is "version\nhost\nrestriction\nchallenge". Channel 8's three fields are
		// read as host, with version 100, and channel 9's two fields give no list item.
		TNServer.CreateChannel(5, "Small", null, 4, false, "160\nBob\nNone\nNormal");
		TNServer.RemotePlayerJoin("Bob", 5);
		TNServer.CreateChannel(6, "Medium", "pw", 4, false, "150\nCy\nDeathmatch\nHard");
		TNServer.CreateChannel(7, "Large", null, 4, false, "170\nDan\nNone\nEasy");
		TNServer.CreateChannel(8, "Small", null, 4, false, "Old host\nx\ny");
		TNServer.CreateChannel(9, "Small", null, 4, false, "two\nfields");
		TNServer.CreateChannel(10, "Small", null, 1, false, "160\nEve\nNone\nNormal");
		TNServer.RemotePlayerJoin("Eve", 10);
		Load("Menu");
		Do("click Internet Lobby");
		Wait(0.1f);

		GameObject item = Find("Channel 5");
		Assert.Equal("Bob", Text(item, "Host"));
		Assert.Equal("1/4", Text(item, "Players"));
		Assert.Equal("None - Small (Normal)", Text(item, "Map"));
		Assert.Equal("Deathmatch - Medium (Hard)", Text(Find("Channel 6"), "Map"));
		Assert.Equal(Color.red, Find("Channel 6").transform.Find("Map").GetComponent<UILabel>().color);
		Assert.Equal("Version 170", Text(Find("Channel 7"), "Map"));
		Assert.Equal("Old host", Text(Find("Channel 8"), "Host"));
		Assert.Equal("Version 100", Text(Find("Channel 8"), "Map"));
		Assert.Null(Find("Channel 9"));
		Assert.Equal("1/1", Text(Find("Channel 10"), "Players"));
		// Channel 10 holds 1 of 1 players, so the click is refused.
		Assert.False(Program.Execute("click Channel 10"));

		Do("click Channel 8");
		Assert.Equal("Version Mismatch", Text(Find("Message Window"), "Title"));
		// Channel 8's version 100 differs from the local 160, so a message opens instead of
		// joining.
		Assert.Contains("version 100 of the game, and you have version 160", Text(Find("Message Window"), "Text"));
		Do("click Close Message");
		Do("click Channel 6");
		// A channel with a password asks for it before joining.
		Assert.NotNull(Find("Password Input"));
		Do("click Close Password");
		Do("click Channel 5");
		Assert.Equal("Small", Application.loadedLevelName);
		Assert.Equal(5, TNManager.channelID);
	}

	[Fact]
	public void FactionJoiningFollowsTheRestriction ()
	{
		// A remote player's request to join a faction (AddPlayer, answered by the host) is granted or refused
		string[] restrictions = { "None", "Cooperative", "Deathmatch" };
		// For each restriction, second says whether a second player may join Faction 1, and other
		// whether player 9 may take Faction 2 while Faction 1 has players. Cooperative refuses
		// Faction 2, and Deathmatch refuses the second player.
		bool[] second = { true, true, false }, other = { true, false, true };

		for (int i = 0; i < restrictions.Length; ++i)
		{
			Load("Small", "Seed", "1234", GameManager.restrictionKey, restrictions[i]);
			GameFaction f1 = Faction("Faction 1"), f2 = Faction("Faction 2"), f6 = Faction("Faction 6");
			Assert.True(f1.canJoinFaction && f2.canJoinFaction, restrictions[i]);
			Assert.False(f6.canJoinFaction);
			// 7, 8 and 9 are remote player ids, answered by the host's AddPlayer handling.
			TNServer.RemoteSend(f1.uid, "AddPlayer", 7);
			TNServer.RemoteSend(f1.uid, "AddPlayer", 8);
			TNServer.RemoteSend(f2.uid, "AddPlayer", 9);
			Assert.Equal(second[i] ? 2 : 1, f1.players.size);
			Assert.Equal(other[i] ? 1 : 0, f2.players.size);
		}
	}

	[Fact]
	public void ClientRebuildsRoutesFromEitherRouteList ()
	{
		Load("Small", "Seed", "1234");
		uint a = StarSystem.list[0].tno.uid, b = StarSystem.list[1].tno.uid, c = StarSystem.list[2].tno.uid;
		// RFC 19 takes star uids as bytes, two per route: (a,b) and (b,c) give two routes.
		TNServer.RemoteSend(LevelBuilder.hyperspaceID, (byte)19, new byte[] { (byte)a, (byte)b, (byte)b, (byte)c });
		Wait(0.1f);
		Assert.Equal(2, HyperspaceRoute.list.size);
		Assert.NotNull(HyperspaceRoute.Get(StarSystem.Find(a), StarSystem.Find(b)));
		Assert.NotNull(HyperspaceRoute.Get(StarSystem.Find(b), StarSystem.Find(c)));

		// RFC 18 takes uint pairs and replaces every route, so only c–a remains and b is left with
		// none.
		TNServer.RemoteSend(LevelBuilder.hyperspaceID, (byte)18, new uint[] { c, a });
		Wait(0.1f);
		Assert.Equal(1, HyperspaceRoute.list.size);
		Assert.NotNull(HyperspaceRoute.Get(StarSystem.Find(a), StarSystem.Find(c)));
		Assert.Equal(0, StarSystem.Find(b).routes.size);
	}
}
