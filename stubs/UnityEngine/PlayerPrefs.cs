// Stand-in for the Unity engine (UnityEngine): a plain replacement so the game's scripts run; it draws nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine;

/// <summary>
/// Preferences in a plain file of 'key TAB type TAB value' lines, written on every change; its path is the
/// setting UNITY_PLAYERPREFS (default PlayerPrefs.prefs in the working directory).
/// </summary>

static public class PlayerPrefs
{
	static Dictionary<string, string> mData;
	static string mPath;

	static string path
	{
		get
		{
			string p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
			return string.IsNullOrEmpty(p) ? "PlayerPrefs.prefs" : p;
		}
	}

	static Dictionary<string, string> data
	{
		get
		{
			string p = path;
			if (mData != null && p == mPath) return mData;
			mPath = p;
			mData = new Dictionary<string, string>();

			if (File.Exists(p))
			{
				string[] lines = File.ReadAllLines(p);

				for (int i = 0; i < lines.Length; ++i)
				{
					string[] parts = lines[i].Split('\t');
					if (parts.Length == 3 && parts[1].Length == 1) mData[Unescape(parts[0])] = parts[1] + Unescape(parts[2]);
				}
			}
			return mData;
		}
	}

	static internal void Forget () { mData = null; }

	/// <summary>Saved integer, or the default.</summary>
	static public int GetInt (string key, int defaultValue = 0)
	{
		string v;
		int result;
		if (data.TryGetValue(key, out v) && v[0] == 'i' && int.TryParse(v.Substring(1), NumberStyles.Integer,
			CultureInfo.InvariantCulture, out result)) return result;
		return defaultValue;
	}

	/// <summary>Saves an integer.</summary>
	static public void SetInt (string key, int value) { Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }

	/// <summary>Saved string, or the default.</summary>
	static public string GetString (string key, string defaultValue = "")
	{
		string v;
		if (data.TryGetValue(key, out v) && v[0] == 's') return v.Substring(1);
		return defaultValue;
	}

	/// <summary>Saves a string.</summary>
	static public void SetString (string key, string value) { Set(key, "s" + value); }

	static void Set (string key, string typed)
	{
		Dictionary<string, string> d = data;
		d[key] = typed;
		StringBuilder sb = new StringBuilder();

		foreach (KeyValuePair<string, string> kv in d)
		{
			sb.Append(Escape(kv.Key)).Append('\t').Append(kv.Value[0]).Append('\t');
			sb.Append(Escape(kv.Value.Substring(1))).Append('\n');
		}

		string dir = Path.GetDirectoryName(Path.GetFullPath(mPath));
		if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
		File.WriteAllText(mPath, sb.ToString());
	}

	static string Escape (string s)
	{
		return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	static string Unescape (string s) { return (s.IndexOf('\\') < 0) ? s : Regex.Unescape(s); }
}
