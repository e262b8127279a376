using UnityEngine;
using TNet;

/// <summary>
/// The game's state and flow. One instance lives in every level (it reads the level's settings in Awake and
/// receives the end of the game over the network); the state itself is static.
/// </summary>

[RequireComponent(typeof(TNObject))]
public class GameManager : TNBehaviour
{
	public enum GameType
	{
		SinglePlayer,
		Hotseat,
		Multiplayer,
		CoOp,
		Observer,
	}

	public enum Challenge
	{
		Beginner,
		Easy,
		Normal,
		Hard,
		Nightmare,
	}

	public enum Restriction
	{
		None,
		Cooperative,
		Deathmatch,
	}

	public delegate void OnNotify (int playerID, string msg);

	/// <summary>
	/// PlayerPrefs keys read when a level loads (values are enum names, e.g. "Hard", or their numbers).
	/// </summary>

	public const string gameTypeKey = "Game Type";
	public const string challengeKey = "Challenge";
	public const string restrictionKey = "Restriction";

	/// <summary>
	/// Notification of an advert sent to every player connected to the server.
	/// </summary>

	static public OnNotify onNotify;

	/// <summary>
	/// Type of the game. Offline it is read from PlayerPrefs when a level loads; the lobby sets it before joining.
	/// </summary>

	static public GameType gameType = GameType.SinglePlayer;

	/// <summary>
	/// Game's difficulty.
	/// </summary>

	static public Challenge challenge { get { return mChallenge; } }

	/// <summary>
	/// Rules for joining factions.
	/// </summary>

	static public Restriction restriction { get { return mRestriction; } }

	/// <summary>
	/// Random number generator shared by the whole game. Galaxy seeds it, so every player gets the same galaxy.
	/// </summary>

	static public RandomGenerator random { get { return mRandom; } }

	/// <summary>
	/// Game panel shown when the game ends (its UIGameOver fills it in).
	/// </summary>

	public GameObject gameOverPanel;

	static GameManager mInst;
	static bool mStarted = false;
	static bool mEnded = false;
	static Challenge mChallenge = Challenge.Normal;
	static Restriction mRestriction = Restriction.None;
	static RandomGenerator mRandom = new RandomGenerator();

	/// <summary>
	/// Whether the loaded level is the main menu, with its AI-only background galaxy.
	/// </summary>

	static public bool isMenu { get { return Application.loadedLevelName == "Menu"; } }

	/// <summary>
	/// Whether the game is running. The menu's galaxy runs at once; in a game it starts once a faction is taken.
	/// </summary>

	static public bool gameStarted
	{
		get
		{
			return mStarted;
		}
		set
		{
			if (mStarted != value)
			{
				mStarted = value;

				if (value)
				{
					GameTime.Start();
					if (!isMenu) PlayerProfile.startingExperience = PlayerProfile.experience;
				}
				else GameTime.Stop();
			}
		}
	}

	/// <summary>
	/// Whether the whole map is revealed: in the menu, to an observer, and once the player's faction is defeated.
	/// </summary>

	static public bool showEverything { get { return isMenu || gameType == GameType.Observer || GameFaction.playerHasBeenDefeated; } }

	/// <summary>
	/// Whether the fleet counts over the stars are shown (not over the menu's galaxy).
	/// </summary>

	static public bool showHUD { get { return !isMenu; } }

	/// <summary>
	/// Length of a game in seconds; the channel closes as it nears.
	/// </summary>

	static public float timeLimit { get { return 3600f; } }

	/// <summary>
	/// Seconds between batches of ships sent along a route.
	/// </summary>

	static public float redirectFrequency { get { return 0.5f; } }

	/// <summary>
	/// Slow-down of the AI's stars (1 = the player's pace), smaller on the harder challenges.
	/// </summary>

	static public float gamePace { get { return (mChallenge > Challenge.Normal) ? 1.25f : 1.5f; } }

	/// <summary>
	/// Version of the game that created the channel: the first line of its data, or this version offline.
	/// </summary>

	static public int channelVersion
	{
		get
		{
			string[] parts = channelData;
			int ver;
			if (parts != null && int.TryParse(parts[0], out ver)) return ver;
			return UIVersion.version;
		}
	}

	/// <summary>
	/// The four lines of the channel's data (version, host, restriction, challenge), or null.
	/// </summary>

	static string[] channelData
	{
		get
		{
			string data = TNManager.channelData;
			if (string.IsNullOrEmpty(data)) return null;
			string[] parts = data.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
			return (parts.Length == 4) ? parts : null;
		}
	}

	/// <summary>
	/// A level has loaded: read its settings; the game has not started yet (the menu's galaxy starts at once).
	/// </summary>

	void Awake ()
	{
		mInst = this;
		mEnded = false;
		mStarted = false;
		GameTime.Reset();
		Time.timeScale = 1f;

		// A level loaded by joining a channel is a network game, whose type the lobby has chosen
		if (TNManager.isInChannel || TNManager.isJoiningChannel)
		{
			if (gameType < GameType.Multiplayer) gameType = GameType.Multiplayer;
		}
		else gameType = (GameType)Parse(PlayerPrefs.GetString(gameTypeKey, ""), typeof(GameType), (int)GameType.SinglePlayer);

		// A channel's game follows the rules its host chose
		string[] data = channelData;
		mChallenge = (Challenge)Parse((data != null) ? data[3] : PlayerPrefs.GetString(challengeKey, ""), typeof(Challenge), (int)Challenge.Normal);
		mRestriction = (Restriction)Parse((data != null) ? data[2] : PlayerPrefs.GetString(restrictionKey, ""), typeof(Restriction), (int)Restriction.None);
		gameStarted = isMenu;
	}

	void OnDestroy () { if (mInst == this) mInst = null; }

	static int Parse (string s, System.Type type, int defVal)
	{
		if (!string.IsNullOrEmpty(s))
		{
			try
			{
				object val = System.Enum.Parse(type, s, true);
				if (System.Enum.IsDefined(type, val)) return (int)val;
			}
			catch (System.Exception) { }
		}
		return defVal;
	}

	/// <summary>
	/// Advertise something to every player connected to the server.
	/// </summary>

	static public void Notify (string text) { TNManager.Notify(text); }

	/// <summary>
	/// Another player's notification has arrived from the server.
	/// </summary>

	void OnNetworkNotify (int playerID, string text) { if (onNotify != null) onNotify(playerID, text); }

	/// <summary>
	/// Pause the game (single player only).
	/// </summary>

	static public void Pause () { if (!TNManager.isConnected) Time.timeScale = 0f; }

	/// <summary>
	/// Resume the paused game.
	/// </summary>

	static public void Unpause () { if (!TNManager.isConnected) Time.timeScale = 1f; }

	/// <summary>
	/// Remove a player from the game (host only).
	/// </summary>

	static public void Kick (Player p) { if (p != null) TNManager.Kick(p); }

	/// <summary>
	/// The local player gives up: its faction is defeated. Once out of the game, this returns to the menu.
	/// </summary>

	static public void Forfeit ()
	{
		GameFaction fac = GameFaction.playerControlled;

		if (mStarted && !mEnded && fac != null && !fac.hasBeenDefeated)
		{
			// GameFaction.Defeat ends a single-player game; a network game goes on without this player
			fac.SendMessage("Defeat");
			if (TNManager.isConnected) ShowGameOver();
		}
		else
		{
			if (TNManager.isInChannel) TNManager.LeaveChannel();
			Application.LoadLevel("Menu");
		}
	}

	/// <summary>
	/// End the game for every player.
	/// </summary>

	static public void EndGame ()
	{
		if (mInst == null) return;
		if (TNManager.isInChannel) mInst.tno.Send("OnEndGame", Target.All);
		else mInst.OnEndGame();
	}

	[RFC] void OnEndGame ()
	{
		gameStarted = false;
		ShowGameOver();
	}

	/// <summary>
	/// Award the experience, then show the game over panel and the summary (once).
	/// </summary>

	static void ShowGameOver ()
	{
		if (mEnded) return;
		mEnded = true;

		GameFaction fac = GameFaction.playerControlled;

		if (fac != null)
		{
			bool won = (fac == GameFaction.winningFaction && !fac.hasBeenDefeated);
			int score = PlayerProfile.ranked ? fac.CalculateScore() : 0;
			int w = won ? 1 : 0;
			PlayerProfile.AwardExperience(score, w, 1 - w,
				(mChallenge == Challenge.Normal) ? w : 0,
				(mChallenge == Challenge.Hard) ? w : 0,
				(mChallenge == Challenge.Nightmare) ? w : 0);
		}

		if (mInst != null && mInst.gameOverPanel != null) NGUITools.SetActive(mInst.gameOverPanel, true);
		UISummaryScreen.Show();
	}
}
