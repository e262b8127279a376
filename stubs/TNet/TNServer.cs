// Stand-in for the TNet game server: a plain in-process stand-in, not a rebuilt server. It keeps channels (level,
// password, player limit, open or closed, saved calls), admin keys, bans and the remote players, and lets the start and
// the tests announce a remote player joining or leaving and hand in an RFC as if a remote player had sent it.

using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace TNet
{
	/// <summary>
	/// A call relayed by the server: saved by a channel, or delivered to a remote player.
	/// </summary>

	public class Call
	{
		/// <summary>
		/// Remote receiver of a delivered call (null for a saved one).
		/// </summary>

		public Player to;

		/// <summary>
		/// Id of the TNObject the call is for.
		/// </summary>

		public uint uid;

		/// <summary>
		/// RFC id (0 when sent by name).
		/// </summary>

		public byte rfcID;

		/// <summary>
		/// RFC method name (null when sent by id).
		/// </summary>

		public string rfcName;

		/// <summary>
		/// Arguments as sent.
		/// </summary>

		public object[] args;
	}

	/// <summary>
	/// A channel on the server.
	/// </summary>

	public class Channel
	{
		/// <summary>
		/// Channel settings: id, level name, password (null or empty: none), player limit, closed and persistent flags,
		/// and the data string that the lobby's channel list shows.
		/// </summary>

		public int id;
		public string level, password, data;
		public int playerLimit = 65535;
		public bool closed, persistent;

		/// <summary>
		/// Players in the channel (the local one included), in the order they joined. The first one hosts.
		/// </summary>

		public List<Player> players = new List<Player>();

		/// <summary>
		/// Saved calls (AllSaved, OthersSaved), one per object and RFC, delivered to players who join later.
		/// </summary>

		public List<Call> saved = new List<Call>();

		/// <summary>
		/// Number of players in the channel.
		/// </summary>

		public int playerCount { get { return players.size; } }

		/// <summary>
		/// Hosting player (the first one in the channel).
		/// </summary>

		public Player host { get { return players.size > 0 ? players[0] : null; } }
	}

	/// <summary>
	/// In-process stand-in of the game server.
	/// </summary>

	static public class TNServer
	{
		/// <summary>
		/// Channels that exist (non-persistent ones are removed when their last player leaves).
		/// </summary>

		static public List<Channel> channels = new List<Channel>();

		/// <summary>
		/// Remote players connected to the server (in a channel or not).
		/// </summary>

		static public List<Player> players = new List<Player>();

		/// <summary>
		/// Admin keys added through RequestCreateAdmin (besides adminKey).
		/// </summary>

		static public List<string> admins = new List<string>();

		/// <summary>
		/// Banned player names.
		/// </summary>

		static public List<string> bans = new List<string>();

		/// <summary>
		/// RFCs delivered to remote players, one entry per receiver, oldest first (the last 1000).
		/// </summary>

		static public List<Call> sent = new List<Call>();

		static int mNextID = 2;

		/// <summary>
		/// Admin key (setting TNET_ADMIN_KEY; unset: nobody becomes admin with it).
		/// </summary>

		static public string adminKey { get { return System.Environment.GetEnvironmentVariable("TNET_ADMIN_KEY"); } }

		/// <summary>
		/// Saved calls of the local player's channel (empty when not in one).
		/// </summary>

		static public List<Call> savedCalls { get { Channel ch = TNManager.channel; return ch != null ? ch.saved : new List<Call>(); } }

		/// <summary>
		/// Forget all channels, players, admin keys, bans and sent calls; the local client is disconnected silently.
		/// </summary>

		static public void Reset ()
		{
			channels.Clear();
			players.Clear();
			admins.Clear();
			bans.Clear();
			sent.Clear();
			mNextID = 2;
			TNManager.Reset();
		}

		/// <summary>
		/// Whether the key makes its holder an admin.
		/// </summary>

		static public bool IsAdmin (string key) { return !string.IsNullOrEmpty(key) && (key == adminKey || admins.Contains(key)); }

		/// <summary>
		/// Channel with this id, or null.
		/// </summary>

		static public Channel FindChannel (int id)
		{
			for (int i = 0; i < channels.size; ++i) if (channels[i].id == id) return channels[i];
			return null;
		}

		/// <summary>
		/// The channel with this id, created with these settings if it does not exist yet (an existing one is unchanged).
		/// </summary>

		static public Channel CreateChannel (int id, string level, string password = null, int playerLimit = 65535, bool persistent = false, string data = null)
		{
			Channel ch = FindChannel(id);
			if (ch != null) return ch;
			ch = new Channel { id = id, level = level, password = password, playerLimit = playerLimit, persistent = persistent, data = data };
			channels.Add(ch);
			return ch;
		}

		/// <summary>
		/// A remote player connects and joins channel 'channelID' (created if missing), or with 0 the local player's
		/// channel if it is in one. Announces OnNetworkPlayerJoin when it joins the local player's channel.
		/// Returns null when the name is banned or the channel is closed or full.
		/// </summary>

		static public Player RemotePlayerJoin (string name, int channelID = 0)
		{
			if (string.IsNullOrEmpty(name) || bans.Contains(name)) return null;
			Channel ch = (channelID != 0) ? CreateChannel(channelID, null) : TNManager.channel;
			if (ch != null && (ch.closed || ch.players.size >= ch.playerLimit)) return null;
			Player p = new Player(mNextID++, name);
			players.Add(p);

			if (ch != null)
			{
				ch.players.Add(p);
				Replay(ch, p);
				if (ch == TNManager.channel) Broadcast("OnNetworkPlayerJoin", p);
			}
			return p;
		}

		/// <summary>
		/// A remote player disconnects. Announces OnNetworkPlayerLeave when it was in the local player's channel.
		/// </summary>

		static public void RemotePlayerLeave (Player p)
		{
			if (p == null || !players.Remove(p)) return;
			Channel ch = ChannelOf(p);
			if (ch == null) return;
			Leave(p, ch);
			if (ch == TNManager.channel) Broadcast("OnNetworkPlayerLeave", p);
		}

		/// <summary>
		/// Run the RFC with this id on the object here, as if a remote player had sent it.
		/// </summary>

		static public void RemoteSend (uint objectUid, byte rfcID, params object[] args) { Receive(objectUid, rfcID, null, args); }

		/// <summary>
		/// Run the RFC with this method name on the object here, as if a remote player had sent it.
		/// </summary>

		static public void RemoteSend (uint objectUid, string rfcName, params object[] args) { Receive(objectUid, 0, rfcName, args); }

		/// <summary>
		/// A player's notification to every other player connected to the server: a remote one receives it (a line
		/// "[TNet] NAME receives: TEXT"), the local one OnNetworkNotify(sender's id, text).
		/// </summary>

		static public void Notify (Player from, string text)
		{
			for (int i = 0; i < players.size; ++i) if (players[i] != from) Debug.Log("[TNet] " + players[i].name + " receives: " + text);
			if (TNManager.isConnected && from != TNManager.player) Broadcast("OnNetworkNotify", from.id, text);
		}

		/// <summary>
		/// Kick a remote player out of the local player's channel (only when the local player hosts it). The player stays
		/// connected; OnNetworkPlayerLeave is announced.
		/// </summary>

		static internal void Kick (Player p)
		{
			Channel ch = TNManager.channel;
			if (p == null || ch == null || p == TNManager.player || !TNManager.isHosting || !ch.players.Contains(p)) return;
			Leave(p, ch);
			Broadcast("OnNetworkPlayerLeave", p);
		}

		static void Receive (uint uid, byte id, string name, object[] args)
		{
			TNObject obj = TNObject.Find(uid);
			if (obj != null) obj.Call(id, name, args);
			else Debug.LogWarning("[TNet] No object with uid " + uid);
		}

		static Channel ChannelOf (Player p)
		{
			for (int i = 0; i < channels.size; ++i) if (channels[i].players.Contains(p)) return channels[i];
			return null;
		}

		/// <summary>
		/// Take a player out of a channel, removing the channel when it is left empty and not persistent.
		/// </summary>

		static internal void Leave (Player p, Channel ch)
		{
			ch.players.Remove(p);
			if (ch.players.size == 0 && !ch.persistent) channels.Remove(ch);
		}

		/// <summary>
		/// Route a call sent by the local player: save it, deliver it to remote players, and run it here when it is meant
		/// for this player.
		/// </summary>

		static internal void Send (TNObject obj, byte id, string name, Target target, Player to, object[] args)
		{
			Player me = TNManager.player;
			Channel ch = TNManager.channel;

			if (to != null)
			{
				if (to == me) obj.Call(id, name, args);
				else if (ch != null && ch.players.Contains(to)) Deliver(to, obj.uid, id, name, args);
				return;
			}

			if (ch != null)
			{
				if (target == Target.AllSaved || target == Target.OthersSaved)
				{
					Call c = new Call { uid = obj.uid, rfcID = id, rfcName = name, args = args };
					int i = 0;
					for (; i < ch.saved.size; ++i) if (ch.saved[i].uid == c.uid && ch.saved[i].rfcID == id && ch.saved[i].rfcName == name) break;
					if (i < ch.saved.size) ch.saved[i] = c;
					else ch.saved.Add(c);
				}

				for (int i = 0; i < ch.players.size; ++i)
				{
					Player p = ch.players[i];
					if (p != me && (target != Target.Host || p == ch.host))
						Deliver(p, obj.uid, id, name, args);
				}
			}

			if (target == Target.All || target == Target.AllSaved || (target == Target.Host && TNManager.isHosting))
				obj.Call(id, name, args);
		}

		/// <summary>
		/// Record a call as delivered to a remote player.
		/// </summary>

		static void Deliver (Player to, uint uid, byte id, string name, object[] args)
		{
			sent.Add(new Call { to = to, uid = uid, rfcID = id, rfcName = name, args = args });
			if (sent.size > 1000) sent.RemoveAt(0);
		}

		/// <summary>
		/// Deliver the channel's saved calls to a player who just joined: run them here for the local player, or record
		/// them as delivered to a remote one.
		/// </summary>

		static internal void Replay (Channel ch, Player to)
		{
			Call[] calls = ch.saved.ToArray();

			for (int i = 0; i < calls.Length; ++i)
			{
				if (to == TNManager.player) Receive(calls[i].uid, calls[i].rfcID, calls[i].rfcName, calls[i].args);
				else Deliver(to, calls[i].uid, calls[i].rfcID, calls[i].rfcName, calls[i].args);
			}
		}

		/// <summary>
		/// Handle a request written between TNManager.BeginSend and EndSend (only an admin's requests are honoured).
		/// </summary>

		static internal void Handle (Packet type, byte[] data)
		{
			if (!TNManager.isAdmin) return;
			BinaryReader reader = new BinaryReader(new MemoryStream(data));

			if (type == Packet.RequestCreateAdmin)
			{
				string key = reader.ReadString();
				if (!string.IsNullOrEmpty(key) && !admins.Contains(key)) admins.Add(key);
			}
			else if (type == Packet.RequestBan)
			{
				// Either a player id, or 0 followed by a name.
				int pid = reader.ReadInt32();
				string pname = (pid == 0) ? reader.ReadString() : null;
				Player p = null;
				if (TNManager.player.id == pid || TNManager.player.name == pname) p = TNManager.player;
				for (int i = 0; p == null && i < players.size; ++i)
					if (players[i].id == pid || players[i].name == pname) p = players[i];
				if (p != null) pname = p.name;
				if (string.IsNullOrEmpty(pname)) return;
				if (!bans.Contains(pname)) bans.Add(pname);
				if (p == TNManager.player) TNManager.Disconnect();
				else if (p != null) RemotePlayerLeave(p);
			}
		}

		/// <summary>
		/// Call the named method on every behaviour of every active object: the form taking these arguments, or else
		/// one without parameters.
		/// </summary>

		static internal void Broadcast (string method, params object[] args)
		{
			MonoBehaviour[] mbs = Object.FindObjectsOfType<MonoBehaviour>();

			for (int i = 0; i < mbs.Length; ++i)
			{
				if (mbs[i] == null) continue;
				MethodInfo mi = Handler(mbs[i].GetType(), method, args.Length);
				if (mi != null) Invoke(mi, mbs[i], mi.GetParameters().Length == 0 ? null : args);
			}
		}

		/// <summary>
		/// The named method taking 'count' parameters, or else the one taking none (the engine's lookup by name).
		/// </summary>

		static MethodInfo Handler (System.Type type, string method, int count)
		{
			MethodInfo[] mis = Magic.Methods(type, method);
			MethodInfo none = null;

			for (int i = 0; i < mis.Length; ++i)
			{
				int n = mis[i].GetParameters().Length;
				if (n == count) return mis[i];
				if (n == 0 && none == null) none = mis[i];
			}
			return none;
		}

		/// <summary>
		/// Invoke by reflection, letting the handler's own exception through.
		/// </summary>

		static internal void Invoke (MethodInfo mi, object obj, object[] args)
		{
			try { mi.Invoke(obj, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
	}
}
