// Stand-in for the NGUI UI library (helpers: NGUITools, NGUIText, Localization, EventDelegate, AnimationOrTween):
// a small working replacement written from how the game calls it; it draws nothing.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Direction an animation is played in.
	/// </summary>
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }

	/// <summary>
	/// What to do with an inactive object before playing its animation.
	/// </summary>
	public enum EnableCondition { DoNothing = 0, EnableThenPlay }

	/// <summary>
	/// What to do with the object once the animation has finished.
	/// </summary>
	public enum DisableCondition { DoNotDisable = 0, DisableAfterReverse }
}

/// <summary>
/// Object helpers.
/// </summary>
static public class NGUITools
{
	/// <summary>
	/// There is no sound device here: nothing is played.
	/// </summary>
	static public void PlaySound (AudioClip clip) { }

	/// <summary>
	/// Add a new empty child object under the parent.
	/// </summary>
	static public GameObject AddChild (GameObject parent) { return Attach(parent, new GameObject()); }

	/// <summary>
	/// Add an instance of the prefab under the parent, with the parent's layer and a reset local transform.
	/// The instance is activated (prefab templates are kept inactive so that they do not run).
	/// </summary>
	static public GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		go.name = prefab.name;
		Attach(parent, go);
		if (!go.activeSelf) go.SetActive(true);
		return go;
	}

	static GameObject Attach (GameObject parent, GameObject go)
	{
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// The first component of type T on the object or any of its parents.
	/// </summary>
	static public T FindInParents<T> (GameObject go) where T : Component
	{
		for (Transform t = (go != null) ? go.transform : null; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// Activate or deactivate the object.
	/// </summary>
	static public void SetActive (GameObject go, bool state) { if (go != null) go.SetActive(state); }

	/// <summary>
	/// Activate or deactivate all direct children of the object.
	/// </summary>
	static public void SetActiveChildren (GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) t.GetChild(i).gameObject.SetActive(state);
	}

	/// <summary>
	/// Whether the object is active in the hierarchy.
	/// </summary>
	static public bool GetActive (GameObject go) { return go != null && go.activeInHierarchy; }

	/// <summary>
	/// Make sure the object has a collider so that it receives input.
	/// </summary>
	static public void AddWidgetCollider (GameObject go)
	{
		if (go != null && go.GetComponent<Collider>() == null) go.AddComponent<Collider>();
	}
}

/// <summary>
/// Text helpers for NGUI's markup: [rrggbb], [-], [url=..], [/url], [b], [u] and the like.
/// </summary>
static public class NGUIText
{
	static string[] mTags = { "-", "b", "/b", "i", "/i", "u", "/u", "s", "/s", "c", "/c", "sub", "/sub", "sup", "/sup", "/url" };

	/// <summary>
	/// The text without its markup.
	/// </summary>
	static public string StripSymbols (string text)
	{
		if (text == null) return null;
		StringBuilder sb = new StringBuilder(text.Length);

		for (int i = 0; i < text.Length; )
		{
			int len = (text[i] == '[') ? SymbolLength(text, i) : 0;
			if (len > 0) i += len;
			else sb.Append(text[i++]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Length of the markup symbol starting at index i, or 0 if there is none.
	/// </summary>
	static int SymbolLength (string text, int i)
	{
		int end = text.IndexOf(']', i);
		if (end < 0) return 0;
		string s = text.Substring(i + 1, end - i - 1);
		if (s.StartsWith("url=") || Array.IndexOf(mTags, s) >= 0) return s.Length + 2;
		if (s.Length != 6 && s.Length != 8) return 0;
		for (int c = 0; c < s.Length; ++c) if (!Uri.IsHexDigit(s[c])) return 0;
		return s.Length + 2;
	}

	/// <summary>
	/// Six uppercase hex digits (RRGGBB) of the colour.
	/// </summary>
	static public string EncodeColor (Color c)
	{
		return Hex(c.r) + Hex(c.g) + Hex(c.b);
	}

	static string Hex (float v) { return Mathf.RoundToInt(Mathf.Clamp01(v) * 255f).ToString("X2"); }
}

/// <summary>
/// Localized text: `Key = Value` lines of Data/Localization.txt.
/// </summary>
static public class Localization
{
	static Dictionary<string, string> mDict;

	/// <summary>
	/// The text for the key, or the key itself where there is none.
	/// </summary>
	static public string Get (string key)
	{
		if (mDict == null) Load();
		string val;
		return (key != null && mDict.TryGetValue(key, out val)) ? val : key;
	}

	static void Load ()
	{
		mDict = new Dictionary<string, string>();
		string path = FindFile();
		if (path == null) return;

		foreach (string raw in File.ReadAllLines(path))
		{
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (eq < 1 || line.StartsWith("//")) continue;
			mDict[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	/// <summary>
	/// Next to the running assembly first, then src/Data upward from the current directory.
	/// </summary>
	static string FindFile ()
	{
		string p = Path.Combine(AppContext.BaseDirectory, "Data", "Localization.txt");
		if (File.Exists(p)) return p;

		for (string dir = Directory.GetCurrentDirectory(); dir != null; dir = Path.GetDirectoryName(dir))
		{
			p = Path.Combine(dir, "src", "Data", "Localization.txt");
			if (File.Exists(p)) return p;
		}
		return null;
	}
}

/// <summary>
/// A callback kept in a list (such as a tween's onFinished).
/// </summary>
public class EventDelegate
{
	/// <summary>
	/// Parameterless callback.
	/// </summary>
	public delegate void Callback ();

	/// <summary>
	/// The method to call.
	/// </summary>
	public Callback callback;

	/// <summary>
	/// Removed from its list once it has been called.
	/// </summary>
	public bool oneShot;

	/// <summary>
	/// Add the callback to the list (once: adding it again only updates oneShot).
	/// </summary>
	static public EventDelegate Add (List<EventDelegate> list, Callback callback, bool oneShot = false)
	{
		if (list == null || callback == null) return null;

		foreach (EventDelegate e in list)
		{
			if (e.callback == callback)
			{
				e.oneShot = oneShot;
				return e;
			}
		}
		EventDelegate ed = new EventDelegate();
		ed.callback = callback;
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}

	/// <summary>
	/// Call every callback of the list, removing the one-shot ones.
	/// </summary>
	static public void Execute (List<EventDelegate> list)
	{
		if (list == null || list.Count == 0) return;
		EventDelegate[] arr = list.ToArray();
		foreach (EventDelegate e in arr) if (e.oneShot) list.Remove(e);
		foreach (EventDelegate e in arr) e.callback();
	}
}
