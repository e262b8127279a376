using UnityEngine;

/// <summary>
/// Miscellaneous helpers.
/// </summary>

static public class GameTools
{
	/// <summary>
	/// Server admin key, taken from the setting TNET_ADMIN_KEY (null when it is not set).
	/// </summary>

	static public string adminKey
	{
		get
		{
			string key = System.Environment.GetEnvironmentVariable("TNET_ADMIN_KEY");
			return string.IsNullOrEmpty(key) ? null : key;
		}
	}
}
