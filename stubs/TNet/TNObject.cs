// Stand-in for TNet's networked objects (TNObject, TNBehaviour, the RFC attribute, Target, Packet, Player):
// a small working replacement written from how the game calls them. RFCs run by reflection on the object's behaviours.

using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TNet
{
	/// <summary>
	/// A connected player.
	/// </summary>

	public class Player
	{
		/// <summary>
		/// Player's unique id on the server.
		/// </summary>

		public int id;

		/// <summary>
		/// Player's name.
		/// </summary>

		public string name;

		internal Player (int pid, string pname) { id = pid; name = pname; }
	}

	/// <summary>
	/// Who receives a remote function call.
	/// </summary>

	public enum Target
	{
		All,
		AllSaved,
		Others,
		OthersSaved,
		Host,
	}

	/// <summary>
	/// Requests sent to the server through TNManager.BeginSend.
	/// </summary>

	public enum Packet
	{
		RequestCreateAdmin,
		RequestBan,
	}

	/// <summary>
	/// Marks a method as a remote function call, found by id or, without one, by its name.
	/// </summary>

	[System.AttributeUsage(System.AttributeTargets.Method)]
	public class RFCAttribute : System.Attribute
	{
		/// <summary>
		/// RFC id (0: called by name only).
		/// </summary>

		public int id = 0;

		/// <summary>
		/// RFC called by the method's name.
		/// </summary>

		public RFCAttribute () { }

		/// <summary>
		/// RFC called by this id (or by name).
		/// </summary>

		public RFCAttribute (int rid) { id = rid; }
	}

	/// <summary>
	/// Network identity of a game object: its RFCs are sent and received through it.
	/// </summary>

	public class TNObject : MonoBehaviour
	{
		/// <summary>
		/// Unique id of the object (set where the scene places it, before it is activated).
		/// </summary>

		public uint id = 0;

		/// <summary>
		/// Unique id of the object.
		/// </summary>

		public uint uid { get { return id; } }

		static Dictionary<uint, TNObject> mDict = new Dictionary<uint, TNObject>();
		static Dictionary<System.Type, List<MethodInfo>> mRFCs = new Dictionary<System.Type, List<MethodInfo>>();

		void Awake () { mDict[id] = this; }

		void OnDestroy ()
		{
			TNObject o;
			if (mDict.TryGetValue(id, out o) && ReferenceEquals(o, this)) mDict.Remove(id);
		}

		/// <summary>
		/// Find the object with the given id (null if none).
		/// </summary>

		static public TNObject Find (uint tnID)
		{
			TNObject o;
			return mDict.TryGetValue(tnID, out o) && o != null ? o : null;
		}

		/// <summary>
		/// Send the RFC with this id to the target.
		/// </summary>

		public void Send (byte rfcID, Target target, params object[] objs) { TNServer.Send(this, rfcID, null, target, null, objs); }

		/// <summary>
		/// Send the RFC with this method name to the target.
		/// </summary>

		public void Send (string rfcName, Target target, params object[] objs) { TNServer.Send(this, 0, rfcName, target, null, objs); }

		/// <summary>
		/// Send the RFC with this method name to one player.
		/// </summary>

		public void Send (string rfcName, Player target, params object[] objs) { TNServer.Send(this, 0, rfcName, Target.All, target, objs); }

		/// <summary>
		/// Run the RFC (by id, or by name when rfcName is set) on this object's behaviours.
		/// </summary>

		internal void Call (byte rfcID, string rfcName, object[] args)
		{
			if (args == null) args = new object[0];
			bool found = false;
			MonoBehaviour[] mbs = GetComponents<MonoBehaviour>();

			for (int b = 0; b < mbs.Length; ++b)
			{
				List<MethodInfo> list = GetRFCs(mbs[b].GetType());

				for (int i = 0; i < list.size; ++i)
				{
					MethodInfo mi = list[i];
					RFCAttribute att = mi.GetCustomAttribute<RFCAttribute>();
					if (rfcName != null ? mi.Name != rfcName : (att.id == 0 || att.id != rfcID)) continue;
					ParameterInfo[] pars = mi.GetParameters();
					if (pars.Length != args.Length) continue;
					object[] conv = new object[args.Length];
					for (int a = 0; a < args.Length; ++a) conv[a] = Convert(args[a], pars[a].ParameterType);
					found = true;
					TNServer.Invoke(mi, mbs[b], conv);
				}
			}
			if (!found) Debug.LogError("[TNet] No RFC " + (rfcName ?? rfcID.ToString()) + " with " + args.Length + " parameters on " + name);
		}

		/// <summary>
		/// RFC-marked instance methods of a type and its bases, private ones included.
		/// </summary>

		static List<MethodInfo> GetRFCs (System.Type type)
		{
			List<MethodInfo> list;
			if (mRFCs.TryGetValue(type, out list)) return list;
			list = new List<MethodInfo>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

			for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] mis = t.GetMethods(flags);
				for (int i = 0; i < mis.Length; ++i)
					if (mis[i].GetCustomAttribute<RFCAttribute>() != null) list.Add(mis[i]);
			}
			mRFCs[type] = list;
			return list;
		}

		/// <summary>
		/// Convert an argument to the handler's parameter type, as the network would deliver it.
		/// </summary>

		static object Convert (object val, System.Type type)
		{
			if (val == null || type.IsInstanceOfType(val)) return val;

			if (type.IsArray && val is System.Array)
			{
				System.Array src = (System.Array)val;
				System.Type et = type.GetElementType();
				System.Array arr = System.Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; ++i) arr.SetValue(Convert(src.GetValue(i), et), i);
				return arr;
			}
			return System.Convert.ChangeType(val, type);
		}
	}

	/// <summary>
	/// Base of the game's networked behaviours: gives access to the object's TNObject.
	/// </summary>

	public class TNBehaviour : MonoBehaviour
	{
		TNObject mTNO;

		/// <summary>
		/// The TNObject on this game object.
		/// </summary>

		public TNObject tno { get { if (mTNO == null) mTNO = GetComponent<TNObject>(); return mTNO; } }

		/// <summary>
		/// Overridden by the game's behaviours (they call the base first).
		/// </summary>

		protected virtual void OnEnable () { }
	}
}
