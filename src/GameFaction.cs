using UnityEngine;
using TNet;

/// <summary>
/// Each faction represents a state or player in the galaxy. Every star is owned by some faction, possibly empty.
/// </summary>

public class GameFaction : TNBehaviour
{
	public enum Personality
	{
		None,
		Simple,
		Random,
		Defensive,
		Offensive,
		Creator,
		Converter,
		Purifier,
		Striker,
		Politician,
		_Last,
	}

	/// <summary>
	/// List of factions that participate in the game.
	/// </summary>

	static public List<GameFaction> list = new List<GameFaction>();

	/// <summary>
	/// Controlled faction. Different on every machine. To change it, call AssumeControl() on the desired faction.
	/// </summary>

	static public GameFaction playerControlled;

	/// <summary>
	/// False when no faction is under local control.
	/// </summary>
	static public bool playerHasBeenDefeated { get { return playerControlled != null && playerControlled.hasBeenDefeated; } }

	/// <summary>
	/// The faction with the largest number of owned stars.
	/// </summary>

	static public GameFaction winningFaction
	{
		get
		{
			GameFaction win = null;
			int max = 0;

			for (int i = 0; i < list.size; ++i)
			{
				GameFaction fac = list[i];
				int count = fac.ownedStars;

				// The comparison is strict, so ties keep the earlier faction. Returns null when no
				// faction owns a star.
				if (max < count)
				{
					max = count;
					win = fac;
				}
			}
			return win;
		}
	}

	/// <summary>
	/// Total number of factions actively participating in the game.
	/// </summary>

	static public int totalCount
	{
		get
		{
			int count = 0;

			for (int i = 0; i < list.size; ++i)
			{
				GameFaction fac = list[i];
				// Counts factions whose peak ship count was ever above zero, not only those active
				// now.
				if (fac.maxShips > 0) ++count;
			}
			return count;
		}
	}

	/// <summary>
	/// Find a faction that has the specified object ID.
	/// </summary>

	static public GameFaction GetByID (uint id)
	{
		// An id of 0 never matches and returns null without searching.
		if (id != 0)
		{
			for (int i = 0; i < list.size; ++i)
				if (list[i].uid == id)
					return list[i];
		}
		return null;
	}

	/// <summary>
	/// Find a faction controlled by the specified player.
	/// </summary>

	static public GameFaction GetByPlayer (int id)
	{
		// A player id of 0 never matches.
		if (id != 0)
		{
			for (int i = 0; i < list.size; ++i)
				if (list[i].players.Contains(id))
					return list[i];
		}
		return null;
	}

	/// <summary>
	/// Whether the faction is actively playing (has star systems or ships).
	/// </summary>

	public bool isActive { get { return ownedStars > 0 || ownedShips > 0; } }

	/// <summary>
	/// Maximum number of ships for this faction to have under normal conditions.
	/// </summary>

	public int shipLimit { get { return StarSystem.list.size * 8; } }

	/// <summary>
	/// Whether the faction is controlled by a remote player.
	/// </summary>

	public bool isPlayerControlled { get { return this.players.size != 0; } }

	/// <summary>
	/// Whether this faction has been defeated.
	/// </summary>

	public bool hasBeenDefeated { get { return this.mDefeated; } }

	/// <summary>
	/// Index of this faction within GameFaction.list, which keeps factions in the order of their creation.
	/// </summary>

	public int index
	{
		get
		{
			for (int i = 0; i < list.size; ++i)
				if (list[i] == this) return i;
			return 0;
		}
	}

	/// <summary>
	/// Faction's unique game ID.
	/// </summary>

	public uint uid { get { return tno.uid; } }

	/// <summary>
	/// Whether the faction will allow players to join.
	/// </summary>

	public bool canJoinFaction
	{
		get
		{
			// A faction with no stars can never be joined.
			if (ownedStars == 0) return false;

			switch (GameManager.restriction)
			{
				case GameManager.Restriction.Cooperative:
				{
					// In a cooperative game only the faction that already has players can be joined.
					// If no faction has players yet, only the host may join.

					for (int i = 0; i < list.size; ++i)
					{
						GameFaction fac = list[i];
						// The first faction found with players decides the answer.
						if (fac.players.size > 0) return fac == this;
					}
					return TNManager.isHosting;
				}
				// In deathmatch only factions with no players can be joined.
				case GameManager.Restriction.Deathmatch: return this.players.size == 0;
			}
			return true;
		}
	}

	/// <summary>
	/// Transparency of the faction's stars, faded out while stealth is active.
	/// </summary>

	public float alpha;

	/// <summary>
	/// Color of the faction, used to distinguish faction owner of a star.
	/// </summary>

	public Color color = Color.white;

	/// <summary>
	/// AI behaviors.
	/// </summary>

	public Personality personality = Personality.Random;

	/// <summary>
	/// Material used for the faction's stars.
	/// </summary>

	[HideInInspector]
	public Material starMaterial;

	/// <summary>
	/// Cards that are currently active.
	/// </summary>

	public List<GameCard> cards = new List<GameCard>();

	[System.NonSerialized] [HideInInspector] public ushort starsCaptured;
	[System.NonSerialized] [HideInInspector] public ushort starsLost;
	[System.NonSerialized] [HideInInspector] public int shipsCreated;
	[System.NonSerialized] [HideInInspector] public int shipsLost;
	[System.NonSerialized] [HideInInspector] public ushort maxShips;
	[System.NonSerialized] [HideInInspector] public ushort maxStars;

	/// <summary>
	/// Number of stars currently owned.
	/// </summary>

	[System.NonSerialized] [HideInInspector] public int ownedStars;

	/// <summary>
	/// Number of ships explicitly linked to this faction.
	/// </summary>

	[System.NonSerialized] [HideInInspector] public int ownedShips;

	/// <summary>
	/// List of applicable player IDs.
	/// </summary>

	[HideInInspector] public List<int> players = new List<int>();
	
	bool mDefeated = false;

	/// <summary>
	/// List of chosen cards for this faction.
	/// </summary>

	List<ChosenCard> mChosen = new List<ChosenCard>();

	/// <summary>
	/// Time when the next ability should be played.
	/// </summary>

	float mNextAbility = 0f;

	class ChosenCard
	{
		public Card card;
		public float cooldown;
	}

	/// <summary>
	/// Registration order defines list order and therefore index.
	/// </summary>
	void Awake () { list.Add(this); }
	void OnDestroy () { list.Remove(this); }

	void Start ()
	{
		// PeriodicUpdate ends on defeat. PeriodicSync runs for as long as this component does.
		StartCoroutine(PeriodicUpdate());
		StartCoroutine(PeriodicSync());
	}

	/// <summary>
	/// Choose a random personality for this faction.
	/// </summary>

	public void ChooseRandomAI ()
	{
		if (personality == Personality.Random && TNManager.isHosting)
		{
			if (GameManager.challenge > GameManager.Challenge.Normal)
			{
				// _Last marks the end of the range, so new personalities must be added before it.
				// None, Simple and Random are never chosen here.
				personality = (Personality)GameManager.random.Range((int)Personality.Defensive, (int)Personality._Last);
			}
			else
			{
				personality = Personality.Simple;
			}
			if (TNManager.isConnected && !GameManager.isMenu)
				tno.Send(21, Target.OthersSaved, (byte)personality);

			// Must follow the personality change, since the card set depends on it.
			ResetAbilities();
		}
	}

	[RFC(21)] void SetAI (byte p) { personality = (Personality)p; ResetAbilities(); }

	Card mPat, mPro;

	/// <summary>
	/// Sets cards directly.
	/// </summary>

	void ResetAbilities ()
	{
		// Cached for the IsCardActive checks in Update.
		mPat = CardDeck.GetCard("Patriotism");
		mPro = CardDeck.GetCard("Propaganda");
		// Clearing drops the previous personality's cards. None, Simple and Random add none, which
		// leaves mChosen empty.
		mChosen.Clear();

		switch (personality)
		{
			case Personality.Defensive:
			{
				AddCard("Patriotism");
				AddCard("Stealth");
				AddCard("Degrade");
				AddCard("Defense");
				break;
			}
			case Personality.Offensive:
			{
				AddCard("Patriotism");
				AddCard("Propaganda");
				AddCard("Offense");
				AddCard("Explosion");
				break;
			}
			case Personality.Creator:
			{
				AddCard("Patriotism");
				AddCard("Recruits");
				AddCard("Fleet");
				break;
			}
			case Personality.Converter:
			{
				AddCard("Propaganda");
				AddCard("Bribe");
				AddCard("Anarchy");
				break;
			}
			case Personality.Purifier:
			{
				AddCard("Stealth");
				AddCard("Explosion");
				AddCard("Purge");
				break;
			}
			case Personality.Striker:
			{
				AddCard("Propaganda");
				AddCard("Bribe");
				AddCard("Teleport");
				break;
			}
			case Personality.Politician:
			{
				AddCard("Propaganda");
				AddCard("Spy");
				AddCard("Stabilize");
				AddCard("Offense");
				break;
			}
		}
	}

	/// <summary>
	/// Whether the specified card is active and can be used right now.
	/// </summary>

	bool CanUseCard (string cardName)
	{
		for (int i = 0; i < mChosen.size; ++i)
		{
			ChosenCard c = mChosen[i];
			// The first card with this name decides. Its cooldown must have strictly passed.
			if (c.card.name == cardName) return (c.cooldown < GameTime.time);
		}
		return false;
	}

	/// <summary>
	/// Try to play the specified card.
	/// </summary>

	bool UseCard (string cardName, StarSystem from, StarSystem to)
	{
		for (int i = 0; i < mChosen.size; ++i)
		{
			ChosenCard c = mChosen[i];

			if (c.cooldown < GameTime.time && c.card.name == cardName)
			{
				float cd = to.PlayCard(c.card, this, from, false);
				// The cooldown length comes from what PlayCard returns.
				c.cooldown = GameTime.time + cd;

				// Clamp the next ability between now and a second from now
				mNextAbility = Mathf.Min(GameTime.time + 1f, GetNextAbilityTime());
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Time when the next ability should be used.
	/// </summary>

	float GetNextAbilityTime ()
	{
		// With no cards the next attempt comes 10 s later. Otherwise it is the earliest cooldown,
		// but no later than 4 minutes from now.
		if (mChosen.size == 0) return GameTime.time + 10f;
		float max = GameTime.time + 4*60;

		for (int i = 0; i < mChosen.size; ++i)
		{
			ChosenCard c = mChosen[i];
			max = Mathf.Min(max, c.cooldown);
		}
		return max;
	}

	/// <summary>
	/// Add a single card.
	/// </summary>

	void AddCard (string cardName)
	{
		Card card = CardDeck.GetCard(cardName);

		if (card != null)
		{
			ChosenCard cc = new ChosenCard();
			cc.card = card;
			// A newly added card starts on its full cooldown, so a fresh AI cannot play it at
			// once.
			cc.cooldown = GameTime.time + card.cooldown;
			mChosen.Add(cc);
		}
	}

	/// <summary>
	/// Mark the faction as being eliminated.
	/// </summary>

	void Defeat ()
	{
		// Set before the early return so Update and PeriodicUpdate stop even before the game
		// starts.
		mDefeated = true;

		if (!GameManager.gameStarted) return;

		if (!isPlayerControlled) UIPlayerList.shouldBeRebuilt = true;

		if (this == playerControlled)
		{
			GameCamera.boundsChanged = true;
			UIStatus.Show(Localization.Get("Eliminated 0"), color);
		}
		else if (maxStars > 0)
		{
			UIStatus.Show(string.Format(Localization.Get("Eliminated 1"), name), color);
		}

		if (TNManager.isHosting && Application.loadedLevelName != "Menu")
		{
			// Defeat runs only once this faction has no stars or ships, so it no longer counts as
			// active. Offline, losing the local faction also ends the game.
			if (CountActive() < 2 || (!TNManager.isConnected && (this == playerControlled)))
			{
				// Game over!
				if (TNManager.isConnected)
				{
					// Update everyone's stats
					for (int i = 0; i < list.size; ++i) list[i].SyncStats();
				}

				GameManager.EndGame();
			}
		}
	}

	/// <summary>
	/// Update the AI.
	/// </summary>

	void Update ()
	{
		if (mDefeated) return;

		// Stealth makes stars disappear
		if (GetCard<CardStealth>() != null)
		{
			// Fades at 2 units per real second, so a full fade takes half a second.
			if (alpha != 0) alpha -= GameTime.realDelta * 2f;
			if (alpha < 0)	alpha = 0f;
		}
		else
		{
			if (alpha != 1) alpha += GameTime.realDelta * 2f;
			if (alpha > 1)	alpha = 1f;
		}

		// AI code below does not need to run if we're not the host
		if (!TNManager.isHosting) return;

		if (!isPlayerControlled && personality > Personality.Random)
		{
			if (mNextAbility < GameTime.time)
			{
				// The scan runs at most once per second. UseCard may set mNextAbility to an
				// earlier cooldown.
				mNextAbility = GameTime.time + 1f;

				for (int i = 0; i < StarSystem.list.size; ++i)
				{
					StarSystem sys = StarSystem.list[i];
					var owner = sys.owner;

					if (sys.ownerFaction == this)
					{
						// Negative threat means the enemy outnumbers our fleet at this star.
						int myThreat  = owner.size;
						int enThreat  = owner.enemySize;
						int threat    = myThreat - enThreat;

						// Patriotism
						if (threat < -15 && UseCard("Patriotism", sys, sys)) break;

						// Fleet
						if (enThreat > 50 && UseCard("Fleet", sys, sys)) break;
						// While Patriotism is active here and the enemy is under 50, the remaining
						// checks for this system are skipped so a ready Fleet card is held back.
						// This is continue, not break, so the next system is still examined. At
						// exactly 50, the check at >25 plays Fleet.
						if (enThreat < 50 && IsCardActive(mPat, sys) && CanUseCard("Fleet")) continue;
						if (enThreat > 25 && UseCard("Fleet", sys, sys)) break;

						// Explosion/Purge
						if (enThreat > 20 && (UseCard("Purge", sys, sys) || UseCard("Explosion", sys, sys))) break;

						// Recruits
						if (threat < -25 && UseCard("Recruits", sys, sys)) break;

						// Defense
						if (threat < -10 && UseCard("Defense", sys, sys)) break;

						// Stealth
						if (threat < 0 && owner.enemy.isPlayerControlled && UseCard("Stealth", sys, sys)) break;

						// Teleport
						if (threat > 25 && sys.isAtPeace && enThreat == 0 && CanUseCard("Teleport"))
						{
							for (int b = 0; b < StarSystem.list.size; ++b)
							{
								StarSystem neighbor = StarSystem.list[b];
								if (neighbor == sys) continue;

								if (neighbor.ownerFaction == null ||
									(neighbor.ownerFaction != this && neighbor.owner.size < 4 && neighbor.isAtPeace))
								{
									UseCard("Teleport", sys, neighbor);
									// The first qualifying system in list order is chosen,
									// wherever it is. Returning ends this Update even if the
									// teleport fails.
									return;
								}
							}
						}

						// Stabilize
						if (threat > 50 && enThreat == 0 && owner.route != null &&
							UseCard("Stabilize", sys, owner.route.GetRemoteSystem(sys))) break;

						// Bribe
						if (threat < -9 && owner.control < 40 && UseCard("Bribe", sys, sys)) break;
					}
					else if (sys.ownerFaction == null)
					{
						StarSystem.Fleet fleet = sys.dominantFleet;

						if (fleet != null && fleet.faction == this && fleet.control < 35)
						{
							if (UseCard("Bribe", sys, sys) || UseCard("Recruits", sys, sys)) break;
						}
					}
					else
					{
						// Degrade
						if (owner.size > 10 && owner.route != null)
						{
							StarSystem remote = owner.route.GetRemoteSystem(sys);
							
							if (remote.ownerFaction == this && UseCard("Degrade", remote, sys))
								break;
						}

						StarSystem.Fleet f = sys.GetFleet(this);
						int myFlt = f.size;

						if (myFlt > 0)
						{
							if (IsCardActive(mPro, sys) && UseCard("Bribe", sys, sys)) break;

							if (sys.ownerFaction.isPlayerControlled && (UseCard("Spy", sys, sys) || UseCard("Stealth", sys, sys)))
								break;

							int theirThreat = sys.owner.size;
							int threat = myFlt - theirThreat;

							// Bribe
							if (threat < -7 && f.control > 40 && UseCard("Bribe", sys, sys)) break;

							// Propaganda
							if (threat > 14 && UseCard("Propaganda", sys, sys)) break;

							// Explosion
							if (theirThreat > 40 && UseCard("Explosion", sys, sys)) break;

							// Fleet
							if (theirThreat > 25 && UseCard("Fleet", sys, sys)) break;

							// Offense
							if (theirThreat > 10 && UseCard("Offense", sys, sys)) break;

							// Anarchy
							if (theirThreat < 5 && UseCard("Anarchy", sys, sys)) break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Ask to control this faction. The request is only sent outside of the menu.
	/// </summary>

	public void AssumeControl ()
	{
		if (playerControlled != this && canJoinFaction)
		{
			if (playerControlled != null) playerControlled.ReleaseControl();
			// Inside the menu only the release is sent, with no join request.
			if (!GameManager.isMenu) tno.Send("AddPlayer", Target.Host, TNManager.playerID);
		}
	}

	/// <summary>
	/// Request to add a playerID to this faction.
	/// </summary>

	[RFC] void AddPlayer (int playerID)
	{
		// This runs on the host. Duplicate ids are ignored, and canJoinFaction is checked again
		// here.
		if (!players.Contains(playerID) && canJoinFaction)
		{
			// By changing the network variable we're notifying the player that the GameFaction ownership has changed.
			players.Add(playerID);
			// The whole list is sent and replaces each client's copy. AllSaved keeps it for
			// players who join later.
			tno.Send("SetControl", Target.AllSaved, players.ToArray());

			// Let everyone know what happened.
			tno.Send("PlayerJoinInfo", Target.All, playerID);
		}
	}

	/// <summary>
	/// Player-initiated response when a player joins the faction. Not saved.
	/// </summary>

	[RFC] void PlayerJoinInfo (int playerID)
	{
		TNet.Player p = TNManager.GetPlayer(playerID);

		// The local or offline case also resets GameTime.joined, which CalculateScore measures
		// from.
		if (p == null || TNManager.player == p || !TNManager.isConnected)
		{
			GameTime.joined = GameTime.time;
			UIStatus.Show(string.Format(Localization.Get("Player Join 0"), name), color);
		}
		else
		{
			UIStatus.Show(string.Format(Localization.Get("Player Join 1"), p.name, name), color);
		}

		if (TNManager.playerID == playerID)
		{
			GameCamera.boundsChanged = true;
		}
	}

	/// <summary>
	/// Release control over this faction.
	/// </summary>

	public void ReleaseControl ()
	{
		tno.Send("RemovePlayer", Target.Host, TNManager.playerID);
	}

	/// <summary>
	/// Request to remove a player from owning this faction.
	/// </summary>

	[RFC] void RemovePlayer (int playerID)
	{
		// By changing the network variable we're notifying the player that the GameFaction ownership has changed.
		if (players.Remove(playerID))
			tno.Send("SetControl", Target.AllSaved, players.ToArray());
	}

	/// <summary>
	/// When a player leaves, ensure that his or her control is returned to the pool for someone else to use.
	/// </summary>

	void OnNetworkPlayerLeave (Player p)
	{
		if (GameManager.isMenu || p == null) return;
		// Only the host edits the list and broadcasts it.
		if (TNManager.isHosting && players.Remove(p.id))
			tno.Send("SetControl", Target.AllSaved, players.ToArray());

	}

	/// <summary>
	/// Activate control over a specified faction.
	/// </summary>

	[RFC] void SetControl (int[] playerList)
	{
		// Computed before playerControlled is changed below.
		bool auto = TNManager.isHosting && playerControlled == null && GameManager.restriction == GameManager.Restriction.Cooperative;
		int id = TNManager.playerID;

		// If this player used to own us, stop doing so
		for (int i = 0; i < players.size; ++i)
		{
			if (players[i] == id)
			{
				playerControlled = null;
				break;
			}
		}

		players.Clear();

		for (int i = 0; i < playerList.Length; ++i)
		{
			players.Add(playerList[i]);

			if (playerList[i] == id)
			{
				playerControlled = this;

				// We have to save the host's faction, otherwise an emtpy game could give credit to any player who joined it first
				if (auto) tno.Send("AutoJoinFaction", Target.OthersSaved);

				// We have assumed control of this faction. All systems that are owned by this player become visible.
				for (int s = 0; s < StarSystem.list.size; ++s)
				{
					StarSystem sys = StarSystem.list[s];

					// Reveals stars this faction owns or where it has ships.
					if (!sys.visitedByPlayer && (sys.ownerID == playerControlled.uid || sys.GetFleet(this).size > 0))
					{
						sys.visitedByPlayer = true;
						GameCamera.boundsChanged = true;
					}
				}
			}
		}

		// Any control change marks the game as started.
		GameManager.gameStarted = true;
		UIPlayerList.shouldBeRebuilt = true;
	}

	/// <summary>
	/// Try to join this faction automatically.
	/// </summary>

	[RFC] void AutoJoinFaction () { AssumeControl(); }

	/// <summary>
	/// Sync the game stats.
	/// </summary>

	public void SyncStats ()
	{
		if (!GameManager.isMenu && TNManager.isHosting)
			tno.Send(16, Target.OthersSaved,
				starsCaptured,
				starsLost,
				shipsCreated,
				shipsLost,
				maxShips,
				maxStars
			);
	}

	/// <summary>
	/// Parameter order and types must match the Send in SyncStats.
	/// </summary>
	[RFC(16)] void OnSyncStats (ushort a, ushort b, int c, int d, ushort e, ushort f)
	{
		starsCaptured	= a;
		starsLost		= b;
		shipsCreated	= c;
		shipsLost		= d;
		maxShips		= e;
		maxStars		= f;
	}

	/// <summary>
	/// Update the number of owned stars for this faction.
	/// </summary>

	System.Collections.IEnumerator PeriodicUpdate ()
	{
		while (!mDefeated)
		{
			// Polls every 0.1 s until the galaxy is valid and the game has started.
			if (!Galaxy.isValid || !GameManager.gameStarted)
			{
				yield return new WaitForSeconds(0.1f);
			}
			else
			{
				UpdateStarCount();
				UpdateShipCount();

				// Factions that have no stars or ships left are defeated
				if (ownedShips == 0 && ownedStars == 0)
				{
					Defeat();
					// After the loop both counts are zeroed, so isActive is false afterwards.
					break;
				}

				for (int i = 0; i < StarSystem.list.size; ++i)
				{
					StarSystem sys = StarSystem.list[i];
					StarSystem.Fleet fleet = sys.GetFleet(this);

					fleet.enemy = null;
					fleet.enemySize = 0;

					for (int b = 0; b < sys.fleets.size; ++b)
					{
						StarSystem.Fleet enemy = sys.fleets[b];

						// The enemy is the largest fleet other than our own. The comparison is
						// strict, so on a tie the earlier fleet in sys.fleets is kept. With no
						// other fleets, enemySize stays 0 and enemy stays null.
						if (fleet != enemy && fleet.enemySize < enemy.size)
						{
							fleet.enemy = enemy.faction;
							fleet.enemySize = enemy.size;
						}
					}

					// If there are enemy ships in this system, or if it's owned by another faction, consider it dangerous right off the bat.
					if (fleet.enemySize != 0 || (sys.ownerFaction != null && sys.ownerFaction != this))
						fleet.threatLevel = 32;
				}

				// Threat level acts like a flood layer: sets the fleet's threat level equal to the highest threat value in this system
				// and other systems adjacent.

				for (int i = 0; i < StarSystem.list.size; ++i)
				{
					StarSystem sys = StarSystem.list[i];
					StarSystem.Fleet fleet = sys.GetFleet(this);

					// Each pass lowers a fleet's threat by one per hop, never below zero, and
					// raises it to a neighbour's value minus one. Updates are in place, so a
					// system later in the list may already see this pass's values from earlier
					// systems.
					int threat = Mathf.Max(0, fleet.threatLevel - 1);

					for (int r = 0; r < sys.routes.size; ++r)
					{
						HyperspaceRoute route = sys.routes[r];
						StarSystem rsys = route.GetRemoteSystem(sys);
						StarSystem.Fleet rfleet = rsys.GetFleet(this);
						int rThreat = rfleet.threatLevel - 1;
						if (threat < rThreat) threat = rThreat;
					}
					fleet.threatLevel = threat;
				}

				// Repeat a few times per second.
				yield return new WaitForSeconds(Random.Range(0.2f, 0.3f));
			}
		}
		ownedShips = 0;
		ownedStars = 0;
	}

	/// <summary>
	/// Sync the game stats every now and then.
	/// </summary>

	System.Collections.IEnumerator PeriodicSync ()
	{
		for (;;)
		{
			// Skipped while the game runs at any time scale other than exactly 1.
			if (TNManager.isHosting && TNManager.isInChannel && Time.timeScale == 1f) SyncStats();
			yield return new WaitForSeconds(2f);
		}
	}

	/// <summary>
	/// Calculate the score for a faction.
	/// </summary>

	public int CalculateScore ()
	{
		float end = GameTime.time;
		float took = end - GameTime.joined;

		// Game did not last long enough to count. This protects against people joining a game and instantly exiting it.
		if (took < 120f) return 0;

		int score = 0;
		// The first captured star earns nothing, and zero captures give 0 rather than -500.
		// Example: 5 captures give 4 * 500 = 2000.
		score += (Mathf.Max(1, starsCaptured) - 1) * 500;
		score -= starsLost * 250;
		score += shipsCreated * 2;
		score -= shipsLost;

		// A 25% bonus applies when the peak ship count exceeded 95% of shipLimit. Example: 30
		// stars give a limit of 240 and a threshold of 228.
		if (maxShips > (shipLimit * 0.95f)) score = (score * 125) / 100;

		float mult = 1f;

		if (isPlayerControlled)
		{
			switch (GameManager.challenge)
			{
				case GameManager.Challenge.Beginner:	{mult = 0.35f; break;}
				case GameManager.Challenge.Easy:		{mult = 0.7f; break;}
				case GameManager.Challenge.Hard:		{mult = 1.5f; break;}
				case GameManager.Challenge.Nightmare:	{mult = 2f; break;}
			}
		}

		// Guaranteed minimum of 3333 points per minute, scaled by this faction's peak share of
		// owned stars and capped at half. Example: 10 minutes with a share of 20 out of 40 stars
		// gives 10 * 3333 * 0.5 = 16665.
		int minScore = Mathf.RoundToInt((took / 60f) * 3333f * Mathf.Min(0.5f, (float)maxStars / StarSystem.totalOwnedStars));
		score = Mathf.Max(score, minScore);

		// Apply the challenge bonus and negate it with the time factor (since this one becomes bigger with time spent)
		score = Mathf.RoundToInt(score * mult * (took / end));

		return score;
	}

	/// <summary>
	/// Find a card of the specified type. Counter-cards are obeyed, and stop the function if a matching counter-card is found.
	/// </summary>

	public T GetCard<T> () where T : GameCard
	{
		for (int i = 0; i < cards.size; ++i)
		{
			GameCard c = cards[i];

			// Only an exact type match is found, not subclasses. Any other faction holding the
			// counter card anywhere cancels the result.
			if (c.GetType() == typeof(T))
			{
				Card counter = c.card.counterCard;

				if (counter != null)
				{
					for (int b = 0; b < list.size; ++b)
					{
						GameFaction fac = list[b];
						if (fac != this && fac.IsCardActive(counter)) return null;
					}
				}
				return c as T;
			}
		}
		return null;
	}

	/// <summary>
	/// Find a card of the specified type. Counter-cards are obeyed, and stop the function if a matching counter-card is found.
	/// </summary>

	public T GetCard<T> (StarSystem target) where T : GameCard
	{
		for (int i = 0; i < cards.size; ++i)
		{
			GameCard c = cards[i];

			if (c.GetType() == typeof(T) && c.target == target)
			{
				Card counter = c.card.counterCard;

				if (counter != null)
				{
					for (int b = 0; b < list.size; ++b)
					{
						GameFaction fac = list[b];
						if (fac != this && fac.IsCardActive(counter, target)) return null;
					}
				}
				return c as T;
			}
		}
		return null;
	}

	/// <summary>
	/// Find a card of the specified type. Counter-cards are obeyed, and stop the function if a matching counter-card is found.
	/// </summary>

	public T GetCard<T> (StarSystem source, StarSystem target) where T : GameCard
	{
		for (int i = 0; i < cards.size; ++i)
		{
			GameCard c = cards[i];

			if (c.GetType() == typeof(T))
			{
				// Matches in either direction between the two stars.
				if ((c.source == source && c.target == target) ||
					(c.source == target && c.target == source))
				{
					Card counter = c.card.counterCard;

					if (counter != null)
					{
						for (int b = 0; b < list.size; ++b)
						{
							GameFaction fac = list[b];
							if (fac != this && fac.IsCardActive(counter, source, target)) return null;
						}
					}
					return c as T;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Find a card of the specified type played by another faction against a star owned by this faction.
	/// </summary>

	public T GetEnemyCard<T> () where T : GameCard
	{
		for (int i = 0; i < list.size; ++i)
		{
			GameFaction fac = list[i];

			if (fac != this)
			{
				T c = fac.GetCard<T>();
				// The enemy card counts only if its target star is owned by this faction.
				if (c != null && c.target.ownerFaction == this) return c;
			}
		}
		return null;
	}

	/// <summary>
	/// Find a card of the specified type played by another faction on the specified star.
	/// </summary>

	public T GetEnemyCard<T> (StarSystem target) where T : GameCard
	{
		for (int i = 0; i < list.size; ++i)
		{
			GameFaction fac = list[i];
			if (fac != this) { T c = fac.GetCard<T>(target); if (c != null) return c; }
		}
		return null;
	}

	/// <summary>
	/// Find a card of the specified type played by another faction between the specified stars.
	/// </summary>

	public T GetEnemyCard<T> (StarSystem source, StarSystem target) where T : GameCard
	{
		 for (int i = 0; i < list.size; ++i)
		{
			GameFaction fac = list[i];
			if (fac != this) { T c = fac.GetCard<T>(source, target); if (c != null) return c; }
		}
		return null;
	}

	/// <summary>
	/// Determine if the specified card is present.
	/// </summary>

	bool IsCardActive (Card card)
	{
		if (card != null)
		{
			for (int i = 0; i < cards.size; ++i)
			{
				GameCard c = cards[i];
				if (c.card == card) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Determine if the specified card is present.
	/// </summary>

	bool IsCardActive (Card card, StarSystem target)
	{
		if (card != null)
		{
			for (int i = 0; i < cards.size; ++i)
			{
				GameCard c = cards[i];
				if (c.card == card && c.target == target) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Determine if the specified card is present.
	/// </summary>

	bool IsCardActive (Card card, StarSystem source, StarSystem target)
	{
		if (card != null)
		{
			for (int i = 0; i < cards.size; ++i)
			{
				GameCard c = cards[i];
				if (c.card == card && ((c.source == source && c.target == target) || (c.source == target && c.target == source)))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Update the number of stars owned by this faction.
	/// </summary>

	public void UpdateStarCount ()
	{
		ownedStars = 0;

		for (int i = 0; i < StarSystem.list.size; ++i)
		{
			StarSystem sys = StarSystem.list[i];

			// Stars are matched by owner id against this faction's uid.
			if (sys.ownerID == uid)
				++ownedStars;
		}

		// maxStars records the peak, which is used for scoring and announcements.
		if (ownedStars > maxStars) maxStars = (ushort)ownedStars;
	}

	/// <summary>
	/// Update the number of ships linked to this faction.
	/// </summary>

	public void UpdateShipCount ()
	{
		// Ships in hyperspace are counted, plus fleets present at each star.
		ownedShips = Hyperspace.CountShips(uid);

		for (int i = 0; i < StarSystem.list.size; ++i)
		{
			StarSystem sys = StarSystem.list[i];
			StarSystem.Fleet fleet = sys.GetFleet(uid);
			if (fleet != null) ownedShips += fleet.size;
		}

		if (maxShips < ownedShips) maxShips = (ushort)ownedShips;
	}

	/// <summary>
	/// Get the number of factions that are still active.
	/// </summary>

	static public int CountActive ()
	{
		int count = 0;

		for (int i = 0; i < list.size; ++i)
		{
			GameFaction fac = list[i];
			if (fac.isActive) ++count;
		}
		return count;
	}
}
