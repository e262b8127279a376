using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using TNet;

public class PlayerProfile : MonoBehaviour
{
	// Experience required in order to reach the next level
	public const int expPerLevel = 50000;
	/// <summary>
	/// 50000 * 69 = 3,450,000, which caps experience at level 70 in GetLevelByExp.
	/// </summary>
	static public int maxExp { get { return expPerLevel * 69; } }

	static public int startingExperience;

	// Singleton instance
	static PlayerProfile mInst;

	public delegate void OnSaveResult (bool success);

	static public OnSaveResult onSaveResult;

	/// <summary>
	/// Values of accessLevel: 1 = limited (downloaded), 2 = full (purchased).
	/// </summary>

	static public class AccessLevel
	{
		public const int Downloaded = 1, Purchased = 2;
	}

	// Web request used for server queries
	WWW mRequest;

	// Whether the internet connection is currently being checked for
	bool mDoingServerCheck = false;

	// Whether the "new version detected" message has been displayed
	bool mVersionMsgShown = false;

	// Whether the profile data should be verified against the server
	bool mDoServerCheck = true;

	// Player's name
	string mName = "Guest";

	// Three-tiered success value
	// 0 = restricted (online blocked)
	// 1 = limited to a single loadout, but allowed to attempt to connect online
	// 2 = online fetch allowed, all loadouts added
	int mAccess = -1;

	// 0 = ranked game, applying to experience
	// 1 = casual game, no experience will be awarded to the player
	int mRanked = -1;

	// 0 = no hints
	// 1 = has hints
	int mHints = -1;

	// 0 = no 3G
	// 1 = allow 3G download
	int mWifi = -1;

	// Version downloaded from the server
	int mVersion = 0;

	// Profile information
	int mID = 0;
	int mToken = 0;
	int mExp = 0;
	int mWon = 0;
	int mLost = 0;

	int mNormal = 0;
	int mHard = 0;
	int mNight = 0;
	int mExtra = -1;

	/// <summary>
	/// Singleton instance, created on first access if necessary.
	/// </summary>

	static public PlayerProfile instance
	{
		get
		{
			if (mInst == null)
			{
				GameObject go = new GameObject("_PlayerProfile");
				mInst = go.AddComponent<PlayerProfile>();
			}
			return mInst;
		}
	}

	/// <summary>
	/// Clear the experience.
	/// </summary>

	static public void Clear ()
	{
		// Keeps the current access level rather than resetting it.
		Set("Guest", 0, 0, 0, 0, 0, 0, 0, 0, accessLevel);
	}

	/// <summary>
	/// Set the player's profile, storing it in PlayerPrefs.
	/// </summary>

	static public void Set (string name, int id, int token, int exp, int won, int lost, int normal, int hard, int night, int al)
	{
		// Full-version builds and Google purchases override whatever access level the caller
		// passes.
		if (UIVersion.fullVersion)
		{
			al = 2;
		}
		else if (UIVersion.marketplace == UIVersion.Marketplace.AndroidGoogle)
		{
			al = (Unibiller.GetPurchaseCount("full") != 0) ? 2 : 1;
		}

		// Without an instance only PlayerPrefs is written; Awake loads these values later.
		if (mInst != null)
		{
			mInst.mName = name;
			mInst.mID = id;
			mInst.mToken = token;
			mInst.mExp = exp;
			mInst.mWon = won;
			mInst.mLost = lost;
			mInst.mNormal = normal;
			mInst.mHard = hard;
			mInst.mNight = night;
			mInst.mAccess = al;
		}

		PlayerPrefs.SetInt("ID", id);
		PlayerPrefs.SetInt("Token", token);
		PlayerPrefs.SetInt("X", exp);
		PlayerPrefs.SetInt("Won", won);
		PlayerPrefs.SetInt("Lost", lost);
		PlayerPrefs.SetInt("Normal", normal);
		PlayerPrefs.SetInt("Hard", hard);
		PlayerPrefs.SetInt("Night", night);
		PlayerPrefs.SetString("Name", name);
		PlayerPrefs.SetInt("AL", al);
	}

	/// <summary>
	/// Version number downloaded from the server, if any.
	/// </summary>

	static public int serverVersion { get { return instance.mVersion; } }

	/// <summary>
	/// Current player's ID.
	/// </summary>

	static public int uid { get { return instance.mID; } }

	/// <summary>
	/// Current player's authentication token.
	/// </summary>

	static public int token { get { return instance.mToken; } }

	/// <summary>
	/// Player's name.
	/// </summary>

	static public string playerName
	{
		get
		{
			return instance.mName;
		}
		set
		{
			if (instance.mName != value)
			{
				instance.mName = value;
				PlayerPrefs.SetString("Name", value);
			}
		}
	}

	/// <summary>
	/// Experience, capped at the maximum.
	/// </summary>

	static public int experience
	{
		get
		{
			return Mathf.Min(maxExp, instance.mExp);
		}
	}

	static int mPowerSaving = -1;

	/// <summary>
	/// Level of access to game features: unlimited, limited battles, or restricted from playing full blown online battles.
	/// </summary>

	static public int accessLevel
	{
		get
		{
			if (UIVersion.fullVersion) return 2;

			// Asking for instance first guarantees mInst is non-null for the lines below. The
			// check runs once, because PerformServerCheck clears mDoServerCheck.
			if (instance.mDoServerCheck && allowedToAccessInternet)
			{
				mInst.PerformServerCheck();
			}
			if (mInst.mAccess == -1)
			{
				// If no level was ever stored, the default is 1 (limited).
				mInst.mAccess = PlayerPrefs.GetInt("AL", 1);
			}
			if (mInst.mAccess == 0) return 0;
			// A stored 0 always blocks access. Otherwise 10 or more ability points grant full
			// access, e.g. ranked at level 24 (2 + 8).
			return (abilityPoints < 10) ? mInst.mAccess : 2;
		}
		set
		{
			if (value != instance.mAccess)
			{
				mInst.mAccess = value;
				PlayerPrefs.SetInt("AL", mInst.mAccess);
				UIRoot.Broadcast("OnAccessLevelChanged");
			}
		}
	}

	static public bool ranked
	{
		get
		{
			if (instance.mRanked == -1)
			{
				mInst.mRanked = PlayerPrefs.GetInt("Ranked", 1);
			}
			return instance.mRanked == 1;
		}
		set
		{
			int nr = value ? 1 : 0;

			if (nr != instance.mRanked)
			{
				mInst.mRanked = nr;
				PlayerPrefs.SetInt("Ranked", mInst.mRanked);
			}
		}
	}

	static public bool hints
	{
		get
		{
			if (instance.mHints == -1)
			{
				mInst.mHints = PlayerPrefs.GetInt("Hints", 1);
			}
			return instance.mHints == 1;
		}
		set
		{
			int nh = value ? 1 : 0;

			if (nh != instance.mHints)
			{
				mInst.mHints = nh;
				PlayerPrefs.SetInt("Hints", mInst.mHints);
			}
		}
	}

	static public bool extraPoints
	{
		get
		{
			if (instance.mExtra == -1)
			{
				mInst.mExtra = PlayerPrefs.GetInt("Extra", 0);
			}
			return mInst.mExtra == 1;
		}
		set
		{
			int ne = value ? 1 : 0;

			if (ne != instance.mExtra)
			{
				mInst.mExtra = ne;
				PlayerPrefs.SetInt("Extra", mInst.mExtra);
				UIRoot.Broadcast("OnExtraPointsChanged");
			}
		}
	}

	static public bool allow3G
	{
		get
		{
			if (instance.mWifi == -1)
			{
				mInst.mWifi = PlayerPrefs.GetInt("Wifi", 0);
			}
			return mInst.mWifi == 1;
		}
		set
		{
			int mw = value ? 1 : 0;

			if (mw != instance.mWifi)
			{
				mInst.mWifi = mw;
				PlayerPrefs.SetInt("Wifi", mInst.mWifi);
			}
		}
	}

	static public bool allowedToAccessInternet { get { return allow3G || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; } }

	static public bool powerSavingMode
	{
		get
		{
			// If not set, assume high quality mode
			if (mPowerSaving == -1)
			{
				Application.targetFrameRate = PlayerPrefs.GetInt("FPS", 30);
				// The stored rate is applied here as a side effect. Only exactly 30 counts as
				// power saving, and a missing value reads as 30.
				mPowerSaving = (Application.targetFrameRate == 30) ? 1 : 0;
			}
			return mPowerSaving == 1;
		}
		set
		{
			int ps = value ? 1 : 0;

			if (mPowerSaving != ps)
			{
				mPowerSaving = ps;
				Application.targetFrameRate = (value ? 30 : 60);
				PlayerPrefs.SetInt("FPS", Application.targetFrameRate);
			}
		}
	}

	/// <summary>
	/// Whether the player has the latest version of the game.
	/// </summary>

	static public bool hasLatestVersion { get { return serverVersion == UIVersion.version; } }

	/// <summary>
	/// Current player level based on accumulated experience.
	/// </summary>

	static public int level
	{
		// This is zero-based, unlike GetLevelByExp: 120000 experience gives 2 here and 3 there.
		get
		{
			// 0-49999 = level 1
			// 50000-99999 = level 2
			return experience / expPerLevel;
		}
	}

	/// <summary>
	/// Level progress, from 0 to 1.
	/// </summary>

	static float progressToNextLevel { get { return GetProgressToNextLevel(experience); } }

	/// <summary>
	/// Ability points are used when selecting equipment.
	/// </summary>

	static public int abilityPoints
	{
		get
		{
			if (UIVersion.showcase) return 12;
			// Ranked play gains one point per three levels, from 2 at level 0 up to 12 at level
			// 30. Unranked play always gets 12.
			int ability = ranked ? (2 + Mathf.Min(10, level / 3)) : 12;
			if (extraPoints) ability += 2;
			return ability;
		}
	}

	/// <summary>
	/// How much progress is required to reach the following level, given how much experience you have.
	/// </summary>

	static public float GetProgressToNextLevel (int exp)
	{
		int prev = GetLevelByExp(exp) - 1;
		// prev equals the zero-based level, so 125000 experience gives (125000 - 100000) / 50000 =
		// 0.5. At the cap the result is 0.
		return (exp - prev * expPerLevel) / (float)expPerLevel;
	}

	/// <summary>
	/// 5 levels per title, if that.
	/// </summary>

	static public string GetTitle (int lvl)
	{
		// Integer division groups levels, so 0-4 map to "Title 0" and 5-9 map to "Title 1".
		return Localization.Get("Title " + (lvl / 5));
	}

	/// <summary>
	/// Level matching the specified amount of experience, starting at 1.
	/// </summary>

	static public int GetLevelByExp (int exp)
	{
		// Only the upper bound is clamped, so negative experience yields level 1 or lower.
		if (exp > maxExp) exp = maxExp;
		// >= 0 (lvl 1)
		return 1 + exp / expPerLevel;
	}

	/// <summary>
	/// Title based on the player's current experience.
	/// </summary>

	static public string GetTitleByExp (int exp)
	{
		// GetTitle expects the zero-based level.
		return GetTitle(GetLevelByExp(exp) - 1);
	}

	/// <summary>
	/// Uses mInst directly, so an instance must already exist. Zero or negative amounts are
	/// ignored.
	/// </summary>
	static public void AwardExperience (int exp, int won, int lost, int normal, int hard, int nightmare)
	{
		bool changes = false;

		if (won > 0)
		{
			changes = true;
			mInst.mWon += won;
			PlayerPrefs.SetInt("Won", mInst.mWon);
		}

		if (lost > 0)
		{
			changes = true;
			mInst.mLost += lost;
			PlayerPrefs.SetInt("Lost", mInst.mLost);
		}

		if (normal > 0)
		{
			changes = true;
			mInst.mNormal += normal;
			PlayerPrefs.SetInt("Normal", mInst.mNormal);
		}

		if (hard > 0)
		{
			changes = true;
			mInst.mHard += hard;
			PlayerPrefs.SetInt("Hard", mInst.mHard);
		}

		if (nightmare > 0)
		{
			changes = true;
			mInst.mNight += nightmare;
			PlayerPrefs.SetInt("Night", mInst.mNight);
		}

		if (exp > 0)
		{
			// The multiplier falls from 10 at level 0 to 1 at level 20 and above. At level 10 the
			// factor is 0.375, so 200 experience becomes 1325.
			float factor = Mathf.Clamp01(level / 20f);
			factor = Mathf.Lerp(factor, factor * factor, 0.5f);
			exp = Mathf.RoundToInt(exp * Mathf.Lerp(10f, 1f, factor));

			// Builds on the capped value, and the check below only ever stores an increase.
			int newExp = exp + experience;
			newExp = Mathf.Min(maxExp, newExp);

			if (newExp > instance.mExp)
			{
				changes = true;
				mInst.mExp = newExp;
				PlayerPrefs.SetInt("X", mInst.mExp);
			}
		}

		// Only players with full access push progress to the server.
		if (changes && allowedToAccessInternet && accessLevel == 2)
		{
			SaveOnline();
		}
	}

	/// <summary>
	/// URL used to save the profile online.
	/// </summary>

	static public string saveURL
	{
		get
		{
			if (mInst == null) return null;

			// Below full access the URL carries no experience or match statistics.
			if (accessLevel < 2)
			{
				string url = string.Format(
					"https://profiles.example/save.php?id={0}&t={1}&d={2}&v={3}&n={4}&u={5}&z={6}",
					mInst.mID,
					mInst.mToken,
					UIVersion.deviceID,
					UIVersion.version,
					WWW.EscapeURL(mInst.mName),
					UIVersion.fullVersion ? 2 : 1,
					accessLevel);
				return url;
			}
			else
			{
				string url = string.Format(
					"https://profiles.example/save.php?id={0}&t={1}&n={2}&x={3}&w={4}&l={5}&a={6}&b={7}&c={8}&d={9}&v={10}&u={11}&z={12}",
					mInst.mID,
					mInst.mToken,
					WWW.EscapeURL(mInst.mName),
					mInst.mExp,
					mInst.mWon,
					mInst.mLost,
					mInst.mNormal,
					mInst.mHard,
					mInst.mNight,
					UIVersion.deviceID,
					UIVersion.version,
					(UIVersion.fullVersion ? 2 : 1),
					accessLevel);
				return url;
			}
		}
	}

	/// <summary>
	/// Save the online profile.
	/// </summary>

	static public void SaveOnline ()
	{
		if (UIVersion.showcase) return;

		// With no instance the callback fires at once with failure. It is one-shot, so it is
		// cleared.
		if (mInst != null) mInst.SaveToServer();
		else if (onSaveResult != null)
		{
			onSaveResult(false);
			onSaveResult = null;
		}
	}

	/// <summary>
	/// Load the saved profile, or destroy this object if another instance already exists.
	/// </summary>

	void Awake ()
	{
		// Also true when AddComponent in instance triggers Awake before mInst is assigned. Any
		// later duplicate is destroyed.
		if (mInst == null || mInst == this)
		{
			mInst = this;
			DontDestroyOnLoad(gameObject);

			mVersion = PlayerPrefs.GetInt("SV", 0);
			mID = PlayerPrefs.GetInt("ID", 0);
			mToken = PlayerPrefs.GetInt("Token", 0);

			mExp = PlayerPrefs.GetInt("X", 0);
			mWon = PlayerPrefs.GetInt("Won", 0);
			mLost = PlayerPrefs.GetInt("Lost", 0);

			mNormal = PlayerPrefs.GetInt("Normal", 0);
			mHard = PlayerPrefs.GetInt("Hard", 0);
			mNight = PlayerPrefs.GetInt("Night", 0);

			mName = PlayerPrefs.GetString("Name", "Guest");
		}
		else Destroy(gameObject);
	}

	/// <summary>
	/// Perform a server check -- will find out the latest version the server wants you to know about.
	/// </summary>

	public void PerformServerCheck ()
	{
		// Only one check runs at a time. Once started, accessLevel no longer retries, even if this
		// check fails.
		if (allowedToAccessInternet && !mDoingServerCheck)
		{
			mDoingServerCheck = true;
			mDoServerCheck = false;

			GameWebRequest.Create(
				"http://profiles.example/v4.php?id=" + mID + "&v=" + UIVersion.version +
				"&u=" + (UIVersion.fullVersion ? 2 : 1) + "&d=" + UIVersion.deviceID,
				OnVersionCheck);
		}
	}

	void OnVersionCheck (bool success, object obj, string data)
	{
		if (success && !string.IsNullOrEmpty(data))
		{
			// Expected replies are "version|text" or "version|access|text". A failed TryParse
			// still writes 0 into mVersion.
			string[] ver = data.Split('|');

			if (ver.Length == 2)
			{
				if (int.TryParse(ver[0], out mVersion))
				{
					PlayerPrefs.SetInt("SV", mVersion);
				}
				PlayerPrefs.SetString("SA", ver[1]);
			}
			else if (ver.Length == 3)
			{
				if (int.TryParse(ver[0], out mVersion))
				{
					PlayerPrefs.SetInt("SV", mVersion);
				}

				int al = -1;

				if (int.TryParse(ver[1], out al))
				{
					// Server access 2 or more grants full access, and 0 grants limited access. A
					// value of 1 or a negative value changes nothing.
					if (al > 1) accessLevel = 2;
					else if (al == 0) accessLevel = 1;
				}
				PlayerPrefs.SetString("SA", ver[2]);
			}

			// Shown at most once for the life of this object.
			if (mVersion > UIVersion.version && !mVersionMsgShown)
			{
				mVersionMsgShown = true;
				UIMessageBox.Show(Localization.Get("Update 1"),
					string.Format(Localization.Get("Update 2"), mVersion, UIVersion.version));
			}
		}

		// Cleared on every outcome so an explicit PerformServerCheck can run again.
		mDoingServerCheck = false;
	}

	/// <summary>
	/// Save the experience by sending it to the server.
	/// </summary>

	void SaveToServer ()
	{
		// Calls made while a save is pending are dropped. They receive the pending request's
		// result through onSaveResult.
		if (mRequest == null)
		{
			// If for some reason there is no token at the moment, create a random one
			if (mToken == 0)
			{
				byte[] bytes = new byte[4];
				new RNGCryptoServiceProvider().GetBytes(bytes);
				// The remainder is 0 to 999,999,999, so the token lies between 1 and
				// 1,000,000,000. It never becomes 0 and fits in an int.
				mToken = 1 + (int)(System.BitConverter.ToUInt32(bytes, 0) % 1000000000u);
				PlayerPrefs.SetInt("Token", mToken);
			}

			try
			{
				mRequest = new WWW(saveURL);
			}
			catch (System.Exception ex)
			{
				Debug.LogError(ex.Message);
				if (mRequest != null)
				{
					mRequest.Dispose();
					mRequest = null;
				}
				return;
			}

			// The coroutine runs on this object, so it stops if the object is destroyed.
			StartCoroutine(SaveRequest());
		}
	}

	IEnumerator SaveRequest ()
	{
		yield return mRequest;

		bool success = false;

		if (string.IsNullOrEmpty(mRequest.error))
		{
			int id = 0;
			// The server replies with the player's ID. An unparsable reply leaves 0, which counts
			// as failure.
			int.TryParse(mRequest.text, out id);

			if (id != 0 && mID != id)
			{
				mID = id;
				PlayerPrefs.SetInt("ID", mID);
			}

			success = (id != 0);
		}

		// A successful save lifts a restricted player to limited access.
		if (success && accessLevel < 1)
		{
			accessLevel = 1;
		}

		mRequest.Dispose();
		mRequest = null;

		if (onSaveResult != null)
		{
			onSaveResult(success);
			onSaveResult = null;
		}
	}
}
