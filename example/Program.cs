// The start: loads a level and plays it, reading one command a line from standard input.
// It does only the engine's part: frames, input delivered to named objects, level loads, remote players.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Console start of the game: arguments choose the first level and the PlayerPrefs the game reads.
/// </summary>

static public class Program
{
	/// <summary>
	/// Length of one frame in seconds.
	/// </summary>

	public const float frame = 0.05f;

	/// <summary>
	/// Seconds of frames run after a level is loaded, so that its Start methods run and its first screen shows.
	/// </summary>

	public const float settle = 0.5f;

	static Dictionary<string, TNet.Player> mRemote = new Dictionary<string, TNet.Player>();

	static int Main (string[] args)
	{
		string level = "Menu";

		for (int i = 0; i < args.Length; ++i)
		{
			string a = args[i];

			if (!a.StartsWith("--"))
			{
				level = a;
			}
			else if (i + 1 < args.Length && Option(a, args[i + 1]))
			{
				++i;
			}
			else
			{
				Console.WriteLine("Usage: Example [Menu|Small|Medium|Large] [--seed N] [--players P] [--challenge C] [--type T] [--restriction R]");
				return 1;
			}
		}

		LevelBuilder.Register();
		Load(level);

		string line;

		while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (!Execute(line)) Console.WriteLine("? " + line);
		}
		return 0;
	}

	/// <summary>
	/// Write an option to the PlayerPrefs key the game reads.
	/// </summary>

	static bool Option (string name, string val)
	{
		string key = null;
		if (name == "--seed") key = "Seed";
		else if (name == "--players") key = "Players";
		else if (name == "--challenge") key = GameManager.challengeKey;
		else if (name == "--type") key = GameManager.gameTypeKey;
		else if (name == "--restriction") key = GameManager.restrictionKey;
		if (key == null) return false;
		PlayerPrefs.SetString(key, val);
		return true;
	}

	/// <summary>
	/// Load a level, then run its first frames.
	/// </summary>

	static public void Load (string level)
	{
		Application.LoadLevel(level);
		EngineLoop.Run(settle, frame);
	}

	/// <summary>
	/// Run one command. Returns false if it is not understood or its object is not found.
	/// </summary>

	static public bool Execute (string line)
	{
		string[] w = line.Split(new char[] { ' ' }, 2);
		string cmd = w[0];
		string rest = (w.Length > 1) ? w[1].Trim() : "";

		switch (cmd)
		{
			case "wait":
			{
				float s;
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) return false;
				EngineLoop.Run(s, frame);
				return true;
			}
			case "load":
			{
				Load(rest);
				return true;
			}
			case "show":
			{
				Console.Write(Show());
				return true;
			}
			case "profile-server":
			{
				int version = UIVersion.version;
				if (rest.Length > 0 && !int.TryParse(rest, out version)) return false;
				ProfileServer.latestVersion = version;
				string url = ProfileServer.Start(0);
				Environment.SetEnvironmentVariable("UNITY_WWW_BASE", url);
				Console.WriteLine("profile service at " + url);
				return true;
			}
			case "join": return Join(rest);
			case "leave": return Leave(rest);
			case "say": return Say(rest);
			case "host": return Host(rest);
			case "open": return Open(rest);
			case "take": return Take(rest);
		}
		return Deliver(cmd, rest);
	}

	/// <summary>
	/// A remote player connects through the server stand-in (joining the local player's channel).
	/// </summary>

	static bool Join (string name)
	{
		TNet.Player p = TNet.TNServer.RemotePlayerJoin(name);
		if (p == null) return false;
		mRemote[name] = p;
		return true;
	}

	static bool Leave (string name)
	{
		TNet.Player p;
		if (!mRemote.TryGetValue(name, out p)) return false;
		mRemote.Remove(name);
		TNet.TNServer.RemotePlayerLeave(p);
		return true;
	}

	/// <summary>
	/// The local player hosts a network game on a level, with a password or none, as the lobby's create-game screen
	/// (not among the game's scripts) would: a new channel whose data is the version, host, restriction and challenge.
	/// </summary>

	static bool Host (string rest)
	{
		string[] w = rest.Split(new char[] { ' ' }, 2);
		if (!TNManager.isConnected || !LevelBuilder.IsGameLevel(w[0])) return false;
		string pass = (w.Length > 1) ? w[1] : "";
		PlayerPrefs.SetString("Password", pass);
		int id = Channel(TNManager.playerName, w[0], 65535, pass, GameManager.restriction.ToString(), GameManager.challenge.ToString());
		GameManager.gameType = GameManager.GameType.Multiplayer;
		TNManager.JoinChannel(id, w[0], false, 65535, pass);
		EngineLoop.Run(settle, frame);
		return true;
	}

	/// <summary>
	/// A remote player opens a game ("open NAME LEVEL [RESTRICTION] [CHALLENGE] [LIMIT [PASSWORD]]"; None and Normal
	/// unless named) and advertises it to the players on the server.
	/// </summary>

	static bool Open (string rest)
	{
		string[] w = rest.Split(' ');
		int k = 2, limit = 65535;
		if (w.Length < 2 || !LevelBuilder.IsGameLevel(w[1])) return false;
		string restriction = Word(w, ref k, typeof(GameManager.Restriction)) ?? "None";
		string challenge = Word(w, ref k, typeof(GameManager.Challenge)) ?? "Normal";
		if (k < w.Length && !int.TryParse(w[k++], out limit)) return false;
		string pass = (k < w.Length) ? string.Join(" ", w, k, w.Length - k) : null;
		int id = Channel(w[0], w[1], limit, pass, restriction, challenge);
		TNet.Player p = TNet.TNServer.RemotePlayerJoin(w[0], id);
		if (p == null) return false;
		mRemote[w[0]] = p;
		bool locked = !string.IsNullOrEmpty(pass);
		string text = string.Format(Localization.Get(locked ? "New Private Game" : "New Public Game"), w[0],
			PlayerPrefs.GetString("Players", "3"), w[1]) + " [u][url=" + LobbyChat.EncodeInfo(id, w[1], locked) + "]" +
			Localization.Get("Click to Join") + "[/url][/u]";
		TNet.TNServer.Notify(p, text);
		return true;
	}

	/// <summary>
	/// The word at k if it names a value of the enum (k then moves past it), else null.
	/// </summary>

	static string Word (string[] w, ref int k, Type type) { return (k < w.Length && Enum.IsDefined(type, w[k])) ? w[k++] : null; }

	/// <summary>
	/// A remote player asks the local host for a faction ("take NAME FACTION"), as its faction choice would.
	/// </summary>

	static bool Take (string rest)
	{
		string[] w = rest.Split(new char[] { ' ' }, 2);
		TNet.Player p;
		if (w.Length < 2 || !TNManager.isHosting || !mRemote.TryGetValue(w[0], out p)) return false;

		for (int i = 0; i < GameFaction.list.size; ++i)
		{
			if (GameFaction.list[i].name != w[1]) continue;
			TNet.TNServer.RemoteSend(GameFaction.list[i].uid, "AddPlayer", p.id);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A new channel on the server stand-in (the first free id above the lobby's 1) with the game's data.
	/// </summary>

	static int Channel (string host, string level, int limit, string pass, string restriction, string challenge)
	{
		int id = 2;
		while (TNet.TNServer.FindChannel(id) != null) ++id;
		string data = UIVersion.version + "\n" + host + "\n" + restriction + "\n" + challenge;
		TNet.TNServer.CreateChannel(id, level, pass, limit, false, data);
		return id;
	}

	/// <summary>
	/// A remote player's chat line: the in-game chat's RFC, or else the lobby chat's.
	/// </summary>

	static bool Say (string rest)
	{
		string[] w = rest.Split(new char[] { ' ' }, 2);
		string text = (w.Length > 1) ? w[1] : "";
		TNet.Player p;
		if (!mRemote.TryGetValue(w[0], out p)) return false;

		UIGameChat gc = UnityEngine.Object.FindObjectOfType<UIGameChat>();
		LobbyChat lc = UnityEngine.Object.FindObjectOfType<LobbyChat>();

		if (gc != null) TNet.TNServer.RemoteSend(gc.GetComponent<TNet.TNObject>().uid, "OnChat", p.id, text);
		else if (lc != null) TNet.TNServer.RemoteSend(lc.tno.uid, "ChatMSG", p.id, text);
		else return false;
		return true;
	}

	/// <summary>
	/// Deliver input to named objects: click, rclick, press, drag, drop, type.
	/// </summary>

	static bool Deliver (string cmd, string rest)
	{
		bool two = (cmd == "drag" || cmd == "drop" || cmd == "type");
		if (!two && cmd != "click" && cmd != "rclick" && cmd != "press") return false;

		string[] n = two ? Split(rest, cmd != "type") : new string[] { rest, null };
		GameObject go = (n != null) ? LevelBuilder.Find(n[0]) : null;
		Vector3 at = Vector3.zero;
		if (go == null && cmd == "click") go = Line(rest, out at);
		if (go == null) return false;

		if (cmd == "click") return UICamera.Click(go, at);
		if (cmd == "rclick") return UICamera.RightClick(go);

		if (cmd == "press")
		{
			UICamera.Press(go, true);
			return UICamera.Press(go, false);
		}

		if (cmd == "type")
		{
			UIInput input = go.GetComponent<UIInput>();
			if (input == null) input = go.GetComponentInChildren<UIInput>();
			return UICamera.Submit(input, n[1]);
		}

		GameObject to = LevelBuilder.Find(n[1]);
		if (to == null) return false;
		if (cmd == "drop") return UICamera.Drop(go, to);

		// Drag: press on the object, move the touch to the other one's screen point, release over it
		Camera cam = Camera.main;
		Vector3 a = ScreenPoint(cam, go);
		Vector3 b = ScreenPoint(cam, to);
		UICamera.Press(go, true);
		UICamera.Drag(go, new Vector2(b.x - a.x, b.y - a.y));
		return UICamera.Drop(go, to);
	}

	/// <summary>
	/// A line of a text list ("Lobby Lines 3": its third line): the list, and the middle of the line below its top.
	/// </summary>

	static GameObject Line (string rest, out Vector3 at)
	{
		at = Vector3.zero;
		int sp = rest.LastIndexOf(' '), n = 0;
		GameObject go = (sp > 0 && int.TryParse(rest.Substring(sp + 1), out n)) ? LevelBuilder.Find(rest.Substring(0, sp)) : null;
		UITextList list = (go != null) ? go.GetComponent<UITextList>() : null;
		if (list == null) return null;
		UILabel label = list.textLabel;
		at.y = -(n - 0.5f) * label.printedSize.y / label.text.Split('\n').Length;
		return go;
	}

	/// <summary>
	/// Split "FIRST SECOND" where names may hold spaces: the longest first name that is found wins
	/// (and, if 'both', the second must be found too).
	/// </summary>

	static string[] Split (string rest, bool both)
	{
		for (int i = rest.Length - 1; i > 0; --i)
		{
			if (rest[i] != ' ') continue;
			string a = rest.Substring(0, i).Trim();
			string b = rest.Substring(i + 1).Trim();
			if (LevelBuilder.Find(a) != null && (!both || LevelBuilder.Find(b) != null)) return new string[] { a, b };
		}
		return null;
	}

	static Vector3 ScreenPoint (Camera cam, GameObject go)
	{
		if (cam == null) return Vector3.zero;
		return cam.ViewportToScreenPoint(cam.WorldToViewportPoint(go.transform.position));
	}

	/// <summary>
	/// What the screen shows: every enabled label with its object's path, then each star (owner, fleets, control and
	/// routes) and the ships in hyperspace (by faction and route).
	/// </summary>

	static public string Show ()
	{
		StringBuilder sb = new StringBuilder();
		UILabel[] labels = UnityEngine.Object.FindObjectsOfType<UILabel>();

		for (int i = 0; i < labels.Length; ++i)
		{
			UILabel l = labels[i];
			if (!l.enabled) continue;
			string t = (l.text == null) ? "" : l.text.Replace("\n", "\\n");
			sb.Append("label ").Append(LevelBuilder.Path(l.transform)).Append(": ").Append(t).Append('\n');
		}

		StarSystem[] stars = StarSystem.list.ToArray();
		Array.Sort(stars, delegate(StarSystem x, StarSystem y) { return x.tno.uid.CompareTo(y.tno.uid); });

		for (int i = 0; i < stars.Length; ++i)
		{
			StarSystem s = stars[i];
			sb.Append("star ").Append(s.name).Append(" owner ").Append(s.ownerFaction != null ? s.ownerFaction.name : "none");
			if (s.anomaly != StarSystem.Anomaly.None) sb.Append(" anomaly ").Append(s.anomaly);
			sb.Append(" fleets");

			for (int f = 0; f < s.fleets.size; ++f)
			{
				StarSystem.Fleet fl = s.fleets[f];
				if (fl.size == 0 && fl.control == 0) continue;
				sb.Append(' ').Append(fl.faction.name).Append(' ').Append(fl.size).Append(" ships control ").Append(fl.control);
				if (fl.route != null) sb.Append(" to ").Append(fl.route.GetRemoteSystem(s).name);
				sb.Append(';');
			}

			sb.Append(" routes");
			for (int r = 0; r < s.routes.size; ++r) sb.Append(r == 0 ? " " : ", ").Append(s.routes[r].GetRemoteSystem(s).name);
			sb.Append('\n');
		}

		Dictionary<string, int> ships = new Dictionary<string, int>();
		List<string> order = new List<string>();

		for (int i = 0; i < Hyperspace.ships.size; ++i)
		{
			Hyperspace.Ship sh = Hyperspace.ships[i];
			string key = (sh.faction != null ? sh.faction.name : "?") + " " + sh.from.name + " -> " + sh.to.name;

			if (!ships.ContainsKey(key))
			{
				ships[key] = 0;
				order.Add(key);
			}
			ships[key] += sh.size;
		}

		for (int i = 0; i < order.Count; ++i) sb.Append("hyperspace ").Append(order[i]).Append(": ").Append(ships[order[i]]).Append(" ships\n");
		return sb.ToString();
	}
}
