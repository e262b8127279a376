using UnityEngine;
using System;
using System.Collections;
using TNet;

/// <summary>
/// Star system logic -- represents a star capable of generating new ships. Can be claimed by other players.
/// </summary>

public class StarSystem : TNBehaviour
{
	static StarSystem mPressed;
	public enum Anomaly { None, Wormhole, Nebula, GasCloud, Plasma, AsteroidBelt, Comets, Vortex, _LastDoNotUse }

	public enum MarkType
	{
		Takeover,
		Ability,
		Ping,
	}

	/// <summary>
	/// Fleet of ships orbiting a star -- appears as a swarm of particles around the star.
	/// </summary>

	public class Fleet
	{
		public GameFaction faction;
		public GameFaction enemy;
		public int control;
		public HyperspaceRoute route;
		public int size = 0;
		public int enemySize = 0;
		public int threatLevel = 0;
		public ParticleSystem particles = null;
		public float lastPresence = 0;
	}

	public Color starColor = Color.white;

	[HideInInspector] public Color auraColor = new Color(0, 0, 0, 0);
	[HideInInspector] public Color protColor = new Color(0, 0, 0, 0);

	public Anomaly anomaly;
	public ParticleSystem combatParticles;
	public float secondsPerShip = 1f;
	public int shipLimit = 50;

	[NonSerialized] public TNet.Player lastPlayer;
	[NonSerialized] public float lastInteraction = 0f;

	public GameFaction controllingFaction;

	static public TNet.List<StarSystem> list = new TNet.List<StarSystem>();
	public static int activeCount { get { int count = 0; for (int i = 0; i < list.size; ++i) if (list[i].enabled) ++count; return count; } }

	public float size = 0f;

	Transform mTrans;
	Arrow mArrow;
	Material mBaseMat;
	Color mBaseColor = Color.white;
	float mFirstVisitedTime = 0f;
	float mLastVisitedTime = -10f;
	float mLastConflictTime = -10f;
	float mRouteAlpha = 0f;
	float mHighlightAlpha = 0f;
	HUDText mHUD;
	int mFriendlyStars = 0;
	int mEnemyStars = 0;
	int mNeutralStars = 0;
	bool mHidden = false;

	TNet.List<HyperspaceRoute> mRoutes = new TNet.List<HyperspaceRoute>();
	public TNet.List<Fleet> fleets = new TNet.List<Fleet>();
	public Fleet owner;
	RandomGenerator mRandom = new RandomGenerator();

	/// <summary>
	/// Number of stars owned in all of the galaxy. Updated when the owner changes.
	/// </summary>

	static public int totalOwnedStars = 0;

	public void Mark (MarkType type, Color color)
	{
		if (type == MarkType.Takeover)
		{
			OneShotEmitter.Play( GamePrefabs.instance.takeoverParticles, position, color);
		}
		else if (type == MarkType.Ability)
		{
			OneShotEmitter.Play(GamePrefabs.instance.abilityParticles, position, color);
		}
		else
		{
			OneShotEmitter.Play(GamePrefabs.instance.pingParticles, position, color);
		}
	}

	/// <summary>
	/// List of routes that originate from this star system or end here.
	/// </summary>

	public TNet.List<HyperspaceRoute> routes { get { return mRoutes; } }

	/// <summary>
	/// ID of the faction that controls this star.
	/// </summary>

	public uint ownerID { get { return (owner != null) ? owner.faction.uid : 0; } }

	/// <summary>
	/// Faction that owns this system.
	/// </summary>

	public GameFaction ownerFaction { get { return (owner != null) ? owner.faction : null; } }

	/// <summary>
	/// Cached transform.
	/// </summary>

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	/// <summary>
	/// System's global position.
	/// </summary>

	public Vector3 position { get { return cachedTransform.position; } set { cachedTransform.position = value; } }

	/// <summary>
	/// Whether the player has visited this star.
	/// </summary>

	public bool visitedByPlayer
	{
		get
		{
			if (GameManager.showEverything) return true;
			return (mFirstVisitedTime != 0);
		}
		set
		{
			if (value)
			{
				// A value of 0 means unvisited, so the hint is shown only on the first visit.
				if (mFirstVisitedTime == 0)
				{
					mFirstVisitedTime = GameTime.realTime;
					if (PlayerProfile.hints && GameManager.gameType == GameManager.GameType.SinglePlayer)
					{
						if(anomaly != Anomaly.None)
						{
							string header = Localization.Get(anomaly.ToString());
							string desc = Localization.Get(anomaly.ToString()+" Tooltip");

							Color clr = Color.green;

							// Nebula, Plasma and Vortex hints use red, and the other anomalies use
							// green.
							if (anomaly == Anomaly.Nebula || anomaly == Anomaly.Plasma || anomaly == Anomaly.Vortex)
								clr = Color.red;

							UIGameTooltip.Show(position, header, desc, Color.Lerp(Color.black, clr, 0.5f));
						}
					}
				}
			}
			else
			{
				mFirstVisitedTime = 0;
			}
		}
	}

	/// <summary>
	/// Route alpha value for the player, can be used for fading based on whether player has visited this star yet.
	/// </summary>

	public float playerRouteAlpha
	{
		get
		{
			if (GameManager.showEverything) return 1f;
			// Visited stars never fade their routes below 0.35.
			return visitedByPlayer ? Mathf.Lerp(0.35f, 1f, mRouteAlpha) : mRouteAlpha;
		}
	}

	public float playerShipAlpha { get { return GameManager.showEverything ? 1f : mRouteAlpha; } }
	public float highlightAlpha  { get { return mHighlightAlpha; } }

	/// <summary>
	/// Whether the player is able to control this star system.
	/// </summary>

	public bool canControl
	{
		get
		{
			if (owner == null) return false;
			return (GameManager.gameType == GameManager.GameType.Hotseat ||
				owner.faction == GameFaction.playerControlled);
		}
	}

	/// <summary>
	/// Starts counting at 1 if this system is owned.
	/// </summary>

	public int countFactions
	{
		get
		{
			// An owner counts as present even with 0 ships.
			int count = (owner != null) ? 1 : 0;

			for (int i = 0; i < fleets.size; ++i)
			{
				Fleet fleet = fleets[i];
				if (fleet != owner && fleet.size != 0) ++count;
			}
			return count;
		}
	}

	/// <summary>
	/// Whether the star is at peace -- no recent conflict, and no more than one faction present.
	/// </summary>

	public bool isAtPeace { get { return (countFactions < 2) && ((mLastConflictTime + 1) < Time.time); } }

	/// <summary>
	/// Whether the star is controlled by AI.
	/// </summary>

	public bool isAIControlled
	{
		get
		{
			if (GameManager.gameType == GameManager.GameType.Observer) return true;
			if (GameManager.gameType == GameManager.GameType.CoOp) return false;
			if (GameManager.gameType == GameManager.GameType.Hotseat) return false;
			return GameManager.gameStarted && mRoutes.size > 0 && owner != null && !owner.faction.isPlayerControlled && owner.faction.personality != GameFaction.Personality.None;
		}
	}

	/// <summary>
	/// Total number of ships in orbit.
	/// </summary>

	public int totalShips
	{
		get
		{
			int total = 0;
			for (int i = 0; i < fleets.size; ++i) total += fleets[i].size;
			return total;
		}
	}

	/// <summary>
	/// Whichever faction has the most ships.
	/// </summary>

	public Fleet dominantFleet
	{
		get
		{
			Fleet fleet = owner;
			int val = 0;

			for (int i = 0; i < fleets.size; ++i)
			{
				Fleet f = fleets[i];

				// Ties keep the earlier fleet. If every fleet is empty, the owner is returned,
				// which may be null.
				if (val < f.size)
				{
					val = f.size;
					fleet = f;
				}
			}
			return fleet;
		}
	}

	/// <summary>
	/// Whichever fleet has the second most ships. If the owner has the most ships, the second-in-line fleet is returned.
	/// </summary>

	public Fleet secondaryFleet
	{
		get
		{
			Fleet dm = dominantFleet;
			// When the owner is not dominant, it is the fallback even if it has no ships.
			Fleet fleet = (dm == owner) ? null : owner;
			int val = 0;

			for (int i = 0; i < fleets.size; ++i)
			{
				Fleet f = fleets[i];

				if (f != dm && val < f.size)
				{
					val = f.size;
					fleet = f;
				}
			}
			return fleet;
		}
	}

	/// <summary>
	/// Returns the fleet that has the highest control of this star excluding the owner.
	/// </summary>

	public Fleet attackingFleet
	{
		get
		{
			Fleet fleet = null;
			int control = 0;

			for (int i = 0; i < fleets.size; ++i)
			{
				Fleet f = fleets[i];

				// Only fleets with control above 0 are considered, and ties keep the earlier
				// fleet.
				if (f != owner && control < f.control)
				{
					control = f.control;
					fleet = f;
				}
			}
			return fleet;
		}
	}

	/// <summary>
	/// Whether the player has recently visited this star in some form: has ships here, or has control.
	/// </summary>

	public bool recentlyVisitedByPlayer
	{
		get
		{
			if (GameFaction.playerControlled == null) return false;
			if (ownerFaction == GameFaction.playerControlled) return true;
			Fleet fleet = GetFleet(GameFaction.playerControlled);
			// Player presence lasts one second after the last ship leaves.
			return fleet.size > 0 || fleet.lastPresence + 1f > GameTime.time;
		}
	}

	/// <summary>
	/// Whether this star system should be highlighted by selected card.
	/// </summary>

	bool shouldBeHighlighted
	{
		get
		{
			if (GameFaction.playerControlled == null) return false;
			if (!UIGameCard.canActivateSelected) return false;

			Card.Activation uiActivation = UIGameCard.selectedActivation;

			if (uiActivation != Card.Activation.None)
			{
				Fleet fleet = GetFleet(GameFaction.playerControlled);
				GameFaction fac = ownerFaction;

				if ((uiActivation & Card.Activation.Friendly) != 0 && fac == GameFaction.playerControlled)
				{
					return true;
				}

				bool isAdjactentToPlayerSystem = false;

				for (int i = 0; i < routes.size; ++i)
				{
					StarSystem remote = routes[i].GetRemoteSystem(this);

					if (remote.ownerFaction == GameFaction.playerControlled)
					{
						isAdjactentToPlayerSystem = true;
						break;
					}
				}

				if ((uiActivation & Card.Activation.Neutral) != 0 && fac == null)
				{
					// Don't show neutral systems if they aren't GUI-visible
					if (isAdjactentToPlayerSystem || recentlyVisitedByPlayer) return true;
				}

				// Don't show enemy systems that aren't GUI-visible
				if ((uiActivation & Card.Activation.Enemy) != 0 && fac != null && fac != GameFaction.playerControlled)
				{
					if (isAdjactentToPlayerSystem || recentlyVisitedByPlayer) return true;
				}

				if ((uiActivation & Card.Activation.Explosion) != 0)
				{
					return fleet.enemySize > 0 && recentlyVisitedByPlayer;
				}

				if ((uiActivation & Card.Activation.Teleport) != 0)
				{
					if (mPressed != null && mPressed != this && mPressed.ownerFaction == GameFaction.playerControlled) return true;
					return ownerFaction == GameFaction.playerControlled;
				}

				if ((uiActivation & Card.Activation.Bribe) != 0)
				{
					if (recentlyVisitedByPlayer) return fleet.control < 100;
				}
				else
				{
					if ((uiActivation & Card.Activation.Anarchy) != 0)
					{
						return owner != null && ownerFaction != GameFaction.playerControlled && recentlyVisitedByPlayer;
					}
					else if ((uiActivation & Card.Activation.AddRoute) != 0)
					{
						if (mPressed != null && mPressed != this && mPressed.IsPlayerPresent(GameFaction.playerControlled))
						{
							return (HyperspaceRoute.CanCreate(mPressed, this, 1f));
						}
						return IsPlayerPresent(GameFaction.playerControlled);
					}
					else if ((uiActivation & Card.Activation.Route) != 0)
					{
						if (mPressed != null && mPressed != this && mPressed.IsPlayerPresent(GameFaction.playerControlled))
						{
							return (GetConnectingRoute(mPressed) != null);
						}
						return IsPlayerPresent(GameFaction.playerControlled);
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Whether it's valid to activate a card on this star at this time.
	/// </summary>

	bool canUseCard
	{
		get
		{
			if (!shouldBeHighlighted || GameFaction.playerHasBeenDefeated) return false;
			if (UIGameCard.selectedActivation == Card.Activation.Teleport ||
				UIGameCard.selectedActivation == Card.Activation.AddRoute ||
				UIGameCard.selectedActivation == Card.Activation.Route) return (mPressed != null && mPressed != this);
			return true;
		}
	}

	/// <summary>
	/// Find a StarSystem given the unique network id.
	/// </summary>

	static public StarSystem Find (uint uid)
	{
		for (int i = 0; i < list.size; ++i)
		{
			StarSystem sys = list[i];
			if (sys.tno.uid == uid) return sys;
		}
		return null;
	}

	/// <summary>
	/// Find a StarSystem given the GameFaction reference.
	/// </summary>

	static public StarSystem Find (GameFaction gameFaction)
	{
		for (int i = 0; i < list.size; ++i)
		{
			StarSystem sys = list[i];
			if (sys.controllingFaction == gameFaction) return sys;
		}
		return null;
	}

	/// <summary>
	/// Find out the strength of the largest enemy fleet.
	/// </summary>

	private Fleet CalculateGreatestEnemy (uint factionID, out int strength)
	{
		strength = 0;
		Fleet greatest = null;

		for (int i = 0; i < fleets.size; ++i)
		{
			Fleet fleet = fleets[i];

			if (fleet.faction.uid == factionID) continue;

			int incomingFriendly, incomingEnemy;
			Hyperspace.CountIncomingShips(this, fleet.faction.uid, out incomingFriendly, out incomingEnemy);

			// The owner's ships count 11/7 for the defensive bonus, using integer math: 14 ships
			// become 22. Incoming friendly ships are then added on top.
			int adjustedStrength = (ownerID == fleet.faction.uid) ? fleet.size * 11 / 7 : fleet.size;
			adjustedStrength += incomingFriendly;

			if (strength < adjustedStrength)
			{
				strength = adjustedStrength;
				greatest = fleet;
			}
		}
		return greatest;
	}

	/// <summary>
	/// Get the fleet entry associated with the specified faction.
	/// </summary>

	public Fleet GetFleet (uint factionID)
	{
		GameFaction fac = GameFaction.GetByID(factionID);
		// An ID with no matching faction yields null. Through OnSyncOwnership this clears the
		// owner.
		return (fac != null) ? GetFleet(fac) : null;
	}

	/// <summary>
	/// Get the fleet entry associated with the specified faction.
	/// </summary>

	public Fleet GetFleet (GameFaction faction)
	{
		if (faction == null) return null;

		for (int i = 0; i < fleets.size; ++i)
		{
			// Lookups create an empty fleet for any faction not yet listed. Every caller that
			// queries a faction therefore adds an entry to fleets.
			if (fleets[i].faction == faction) return fleets[i];
		}

		// No fleet for this faction was found. Create a new one.
		Fleet fl = new Fleet();
		fl.faction = faction;
		fleets.Add(fl);
		return fl;
	}

	/// <summary>
	/// Returns whether the player is present in this star system.
	/// </summary>

	public bool IsPlayerPresent (GameFaction faction)
	{
		if (faction == null) return false;
		if (ownerFaction == faction) return true;
		return GetFleet(faction).size > 0;
	}

	/// <summary>
	/// Initialize the planet's size and color.
	/// </summary>

	void Awake ()
	{
		if (size == 0f)
		{
			// The seed is the network ID, so every client derives the same size and color without
			// syncing them.
			mRandom.SetSeed(tno.uid);
			size = mRandom.Range(0.8f, 1.2f);

			float r = mRandom.Range(0.3f, 1.0f);
			float g = mRandom.Range(0.3f, 1.0f);
			float b = mRandom.Range(0.3f, 1.0f);

			float max = Mathf.Max(r, Mathf.Max(g, b));
			// Channels are divided by the largest, so the brightest channel becomes 1. Example:
			// 0.4, 0.8, 0.5 becomes 0.5, 1, 0.625.
			starColor = new Color(r / max, g / max, b / max, 1f);
		}

		// The combat effect starts off and is enabled only by ShipCombat.
		combatParticles.gameObject.SetActive(false);
		mTrans = transform;
		mBaseColor = starColor;
	}

	/// <summary>
	/// Add to the static list.
	/// </summary>

	protected override void OnEnable() { base.OnEnable(); list.Add(this); }

	/// <summary>
	/// Remove from the static list.
	/// </summary>

	void OnDisable() { list.Remove(this); }

	/// <summary>
	/// Periodically spawn new ships.
	/// </summary>

	void Start ()
	{
		// Without a channel, the join handler is run directly so that controllingFaction still
		// takes the star.
		if (!TNManager.isInChannel && !TNManager.isJoiningChannel)
			OnNetworkJoinChannel(true, null);

		StartCoroutine(AdjustControl());
		StartCoroutine(CreateShip());
		StartCoroutine(RouteShips());
		StartCoroutine(ShipCombat());
		StartCoroutine(UpdateAI());
	}

	void OnNetworkJoinChannel (bool success, string msg)
	{
		if (GameManager.isMenu) return;

		if (success && TNManager.isHosting && controllingFaction != null && ownerFaction != controllingFaction)
		{
			AssumeFactionControl(controllingFaction);
		}
	}

	public void AssumeFactionControl (GameFaction fac)
	{
		if (!GameManager.isMenu)
		{
			// AllSaved stores the state on the channel, so players joining later receive it.
			tno.Send(11, Target.AllSaved, (ushort)fac.uid, (byte)100);
			tno.Send(12, Target.AllSaved, (ushort)fac.uid);
		}
		else
		{
			// In the menu there is no network, so the RFC handlers are called directly.
			OnSyncControl((ushort)fac.uid, 100);
			OnSyncOwnership((ushort)fac.uid);
		}
		ModifyFleetSize(GetFleet(fac), 10, false, true);
	}

	public void RelinquishFactionControl ()
	{
		if (controllingFaction != null)
		{
			GameFaction fac = controllingFaction;

			if (!GameManager.isMenu)
			{
				tno.Send(11, Target.AllSaved, (ushort)fac.uid, (byte)0);
				tno.Send(12, Target.AllSaved, (ushort)0);
			}
			else
			{
				OnSyncControl((ushort)fac.uid, 0);
				OnSyncOwnership(0);
			}
			// Removing 1000 is clamped to the fleet size, which empties the fleet.
			ModifyFleetSize(GetFleet(fac), -1000, false, true);
			controllingFaction = null;
		}
	}

	/// <summary>
	/// The protection and growth rates are adjusted depending on the military present.
	/// </summary>

	IEnumerator AdjustControl()
	{
		for (; ; )
		{
			if (TNManager.isHosting)
			{
				Fleet dominant = dominantFleet;

				if (dominant != null)
				{
					// If present, patriotism prevents opposing faction from gaining control
					bool patriotism = (owner != null && owner.faction.GetCard<CardPatriotism>(this) != null);

					// If present, propaganda causes owner's control to decline and gives control to the propagandist
					CardPropaganda propaganda = (owner != null && !patriotism) ? owner.faction.GetEnemyCard<CardPropaganda>(this) : null;

					int adjustment = 0;

					// The speed at which control increases based on who's fleet this is
					Fleet contender = secondaryFleet;
					if (contender == null && propaganda != null) contender = GetFleet(propaganda.faction);
					int excessShips = (contender != null) ? dominant.size - contender.size : dominant.size;

					// Five surplus ships give one point of control per tick, capped at 5. Example:
					// 23 against 8 gives 15 / 5 = 3.
					int growth = Mathf.RoundToInt(excessShips / 5f);
					if (growth > 5) growth = 5;

					// The player gets bonuses on easier difficulties
					if (dominant.faction.isPlayerControlled)
					{
						if (GameManager.challenge == GameManager.Challenge.Normal) growth *= 2;
						else if (GameManager.challenge == GameManager.Challenge.Easy) growth = growth * 10 / 8;
					}

					if (propaganda != null)
					{
						if (dominant == owner) --adjustment;
						else if (dominant.faction == propaganda.faction) ++adjustment;
					}
					else if (dominant == owner)
					{
						++growth;
						if (patriotism) ++adjustment;
					}

					if (anomaly == Anomaly.Nebula) ++adjustment;
					if (owner != null && owner != dominant && owner.size > 10) --adjustment;

					// A negative adjustment halves growth once per step, so -2 turns 4 into 1. A
					// positive one multiplies it, so +1 doubles it.
					growth = (adjustment < 0) ? growth >> -adjustment : growth * (1 + adjustment);

					if (growth > 0)
					{
						// Patriotism doesn't allow opposing faction's control to grow
						if (!patriotism || dominant == owner)
						{
							IncreaseControl(dominant.faction, growth);
						}
					}
				}
			}
			// Jitter between 0.95 and 1.05s keeps stars from updating on the same frame.
			float delay = 0.95f + 0.1f * mRandom.value;
			yield return new WaitForSeconds(delay);
		}
	}

	/// <summary>
	/// Increase the control of the specified faction.
	/// </summary>

	public void IncreaseControl (GameFaction faction, int amount)
	{
		if (amount > 0)
		{
			Fleet fleet = GetFleet(faction);

			// At 100 control nothing happens at all, and rival factions stop losing control from
			// this faction.
			if (fleet.control < 100)
			{
				fleet.control += amount;
				if (fleet.control > 100) fleet.control = 100;

				if (!GameManager.isMenu)
				{
					tno.Send(11, Target.OthersSaved, (ushort)faction.uid, (byte)fleet.control);
				}

				for (int i = 0; i < fleets.size; ++i)
				{
					Fleet f = fleets[i];

					if (f != fleet && f.control > 0)
					{
						// Every other faction with control loses the same amount, clamped at 0.
						f.control -= amount;
						if (f.control < 0) f.control = 0;

						if (!GameManager.isMenu)
						{
							tno.Send(11, Target.OthersSaved, (ushort)f.faction.uid, (byte)f.control);
						}

						// When the current owner falls below 20 control, the star goes to the
						// gaining faction only if it already holds 100. Otherwise the star becomes
						// unowned.
						if (f.control < 20 && owner == f)
						{
							SetOwner(fleet.control == 100 ? faction : null);
						}
					}
				}

				if (owner == null && fleet.control == 100)
				{
					SetOwner(faction);
				}
			}
		}
	}

	/// <summary>
	/// Change the star's owner.
	/// </summary>
	public void SetOwner(GameFaction fac)
	{
		if (fac != ownerFaction)
		{
			if (!GameManager.isMenu)
			{
				tno.Send(12, Target.AllSaved, (fac != null) ? (ushort)fac.uid : (ushort)0);
			}
			else
			{
				OnSyncOwnership((fac != null) ? (ushort)fac.uid : (ushort)0);
			}
		}
	}

	/// <summary>
	/// Something changed about routes. Recalculate nearby systems for faster access.
	/// </summary>

	public void RoutesHaveChanged ()
	{
		if (owner != null)
			CountNearbySystems(ownerID, out mFriendlyStars, out mEnemyStars, out mNeutralStars, this);
		else mFriendlyStars = mEnemyStars = mNeutralStars = 0;
	}

	/// <summary>
	/// Recalculate how many systems are friendly, how many are enemy, and how many are unowned around this one.
	/// </summary>

	void CountNearbySystems (uint factionID, out int friendly, out int enemy, out int neutral, StarSystem exclude)
	{
		friendly = 0;
		enemy = 0;
		neutral = 0;

		for (int i = 0; i < mRoutes.size; ++i)
		{
			HyperspaceRoute route = mRoutes[i];
			StarSystem sys = route.GetRemoteSystem(this);
			// Routes that loop back to this star, and the excluded star, are not counted.
			if (sys == exclude || sys == this) continue;

			if (sys.ownerID == factionID)
			{
				++friendly;
			}
			else if (sys.ownerID == 0)
			{
				++neutral;
			}
			else
			{
				++enemy;
			}
		}
	}

	/// <summary>
	/// Cause ownership to lapse. The owner's control is halved, and every other faction loses its control.
	/// </summary>

	public void CauseAnarchy ()
	{
		for (int i = 0; i < fleets.size; ++i)
		{
			Fleet fleet = fleets[i];

			if (fleet.control > 0)
			{
				// The owner's control is halved by a shift, so 100 becomes 50. All other factions
				// drop to 0.
				fleet.control = (fleet == owner) ? fleet.control >> 1 : 0;

				if (!GameManager.isMenu) tno.Send(11, Target.OthersSaved, (ushort)fleet.faction.uid, (byte)fleet.control);
			}
		}
		SetOwner(null);
	}

	/// <summary>
	/// Synchronize the faction's control over this star system.
	/// </summary>
	[TNet.RFC(11)] void OnSyncControl (ushort factionID, byte control)
	{
		Fleet fleet = GetFleet(factionID);
		if (fleet != null) fleet.control = control;
	}

	/// <summary>
	/// Synchronize the planet's owner.
	/// </summary>
	[TNet.RFC(12)] void OnSyncOwnership (ushort factionID)
	{
		Fleet newOwner = GetFleet(factionID);

		if (owner != newOwner)
		{
			if (owner != null) ++owner.faction.starsLost;
			// Any change of owner cancels every fleet's route and hides the arrow.
			for (int i = 0; i < fleets.size; ++i) fleets[i].route = null;

			SetArrowTarget(null);

			GameFaction prevFaction = ownerFaction;
			owner = newOwner;

			// The count is rebuilt from the list, which holds only enabled systems.
			totalOwnedStars = 0;

			for (int i = 0; i < list.size; ++i)
			{
				GameFaction fac = list[i].ownerFaction;
				if (fac != null) ++totalOwnedStars;
			}

			if (prevFaction != null)
			{
				prevFaction.UpdateStarCount();
				if (TNManager.isHosting) prevFaction.SyncStats();
			}

			if (owner != null)
			{
				controllingFaction = owner.faction;
				++owner.faction.starsCaptured;

				Mark(MarkType.Takeover, owner.faction.color);

				if (ownerFaction != null && ownerFaction == GameFaction.playerControlled)
				{
					if (GamePrefabs.instance.captureSound != null) NGUITools.PlaySound(GamePrefabs.instance.captureSound);
				}
				else if (prevFaction != null && prevFaction == GameFaction.playerControlled)
				{
					if (GamePrefabs.instance.lostSound != null) NGUITools.PlaySound(GamePrefabs.instance.lostSound);
				}

				owner.faction.UpdateStarCount();
				if (TNManager.isHosting) owner.faction.SyncStats();
			}

			UIPlayerList.hasChanged = true;
		}
		
		// This runs even when the owner is unchanged. Neighbors recount because their friendly,
		// enemy and neutral counts depend on this star's owner.
		RoutesHaveChanged();

		for (int i = 0; i < routes.size; ++i)
		{
			HyperspaceRoute route = routes[i];
			StarSystem sys = route.GetRemoteSystem(this);
			sys.RoutesHaveChanged();
		}
	}

	/// <summary>
	/// Periodically create a new ship.
	/// </summary>

	IEnumerator CreateShip()
	{
		for (; ; )
		{
			// A ±5% jitter keeps stars from spawning in lockstep: 1s becomes 0.95 to 1.05s.
			float cooldown = secondsPerShip * (0.95f + 0.1f * mRandom.value);
			bool peace = isAtPeace;

			if (GameManager.gameStarted && TNManager.isHosting && owner != null)
			{
				// Ships are only generated if the star is in conflict, being redirected somewhere, borders non-friendly stars, or has no friendly neighbors
				if (!peace || owner.route != null || mEnemyStars != 0 || mNeutralStars != 0 || mFriendlyStars == 0)
				{
					if (anomaly == Anomaly.AsteroidBelt) ModifyFleetSize(owner, 2, true, true);
					else
					{
						ModifyFleetSize(owner, 1, true, true);

						if (anomaly == Anomaly.Nebula)
						{
							// The nebula penalty doubles the wait only on the 1-ship path. The
							// asteroid path adds 2 ships at normal pace.
							cooldown *= 2;
						}
					}
				}

				// The higher the control, the faster ships are generated
				float factor = owner.control * 0.01f;
				// At 0 control the wait is tripled, at 50 doubled, and at 100 left at base.
				cooldown = Mathf.Lerp(cooldown * 3f, cooldown, factor);
			}
			yield return new WaitForSeconds(cooldown);
		}
	}

	/// <summary>
	/// Send some of the remaining ships towards whichever system they should take.
	/// </summary>

	IEnumerator RouteShips ()
	{
		for (; ; )
		{
			// The base is 4 ships per second. Comets make 8, vortex makes 2, and a positive route
			// size adds 4. A negative size quarters the rate, with a minimum of 1.
			int count = 4;
			float delay = GameManager.redirectFrequency;

			if (owner != null && owner.route != null && TNManager.isHosting)
			{
				// AI should move slower than the player -- it might be really hard to retake enemy controlled systems otherwise
				float pace = (owner.faction != null && !owner.faction.isPlayerControlled) ? GameManager.gamePace : 1;
				// Only AI factions are slowed by gamePace. The same pace is passed on to the ships
				// in hyperspace.
				delay *= pace;

				StarSystem remote = owner.route.GetRemoteSystem(this);

				// Comets double the speed, vortexes halve it
				if (anomaly == Anomaly.Comets) count *= 2;
				else if (anomaly == Anomaly.Vortex) count >>= 1;

				int size = owner.route.size;

				if (size > 0)
				{
					count += 4;
				}
				else if (size < 0)
				{
					count >>= 2;
					if (count < 1) count = 1;
				}

				if (count > 0)
				{
					float secPerShip = 1f / count;
					// Example: redirectFrequency 0.5 and count 3 give shipsPerBatch 1.5, rounded
					// to 2 ships, and delay becomes 2 / 3 = 0.67s. This keeps the launch rate at
					// count ships per second when the batch size is rounded.
					float shipsPerBatch = delay / secPerShip;
					count = Mathf.Max(1, Mathf.RoundToInt(shipsPerBatch));
					delay = count / Mathf.Round(shipsPerBatch / delay);

					// A negative change is clamped to the ships present, so negating the result
					// gives the number actually removed. That number is what enters hyperspace.
					count = -ModifyFleetSize(owner, -count, true, false);

					if (count != 0) Hyperspace.AddShips(count, owner.faction.uid, this, remote, pace);
				}
			}
			yield return new WaitForSeconds(delay);
		}
	}

	/// <summary>
	/// Periodically make the fleets present in this system fight each other.
	/// </summary>

	IEnumerator ShipCombat()
	{
		for (; ; )
		{
			bool peace = (countFactions < 2);
			GameCard defenseCard = null;
			GameCard offenseCard = null;

			if (owner != null)
			{
				defenseCard = ownerFaction.GetCard<CardDefense>(this);
				offenseCard = ownerFaction.GetEnemyCard<CardOffense>(this);
			}

			// An active defense or offense card forces combat even when only one faction is
			// present.
			if (defenseCard != null || offenseCard != null) peace = false;
			if (!peace) mLastConflictTime = Time.time;

			if (TNManager.isHosting)
			{
				if (!peace)
				{
					GameCard stealthCard = null;
					GameCard spyCard = null;

					if (owner != null)
					{
						stealthCard = ownerFaction.GetCard<CardStealth>();
						spyCard = ownerFaction.GetEnemyCard<CardSpy>();
					}

					peace = false;

					// Attrition should wear down whomever has a larger fleet
					for (int i = 0; i < fleets.size; ++i)
					{
						Fleet fleet = fleets[i];
						int size = fleet.size;
						int enemySize = fleet.enemySize;

						bool extraCasualties = false;
						bool fewerCasualties = false;

						if (defenseCard)
						{
							if (fleet.faction == defenseCard.faction)
							{
								// The card's own faction takes no losses while it has fewer than 6
								// ships.
								if (size < 6) continue;
								fewerCasualties = true;
							}
							else
							{
								extraCasualties = true;
							}
						}
						else if (offenseCard)
						{
							if (fleet.faction == offenseCard.faction)
							{
								if (size < 6) continue;
								fewerCasualties = true;
							}
							else
							{
								extraCasualties = true;
							}
						}

						bool defensiveBonus = (fleet == owner && fleet.route == null);
						bool detectionBonus = (anomaly == Anomaly.GasCloud || (stealthCard && fleet == owner));

						int min = 3;
						int max = 6;

						if (defensiveBonus && detectionBonus)
						{
							min = 1;
							max = 3;
						}
						else if (defensiveBonus || detectionBonus)
						{
							min = 2;
							max = 4;
						}

						if (spyCard && fleet == owner)
						{
							++min;
							++max;
						}

						if (anomaly == Anomaly.Plasma)
						{
							++min;
							max += 2;
						}

						if (extraCasualties)
						{
							min <<= 1;
							max <<= 1;
						}
						else if (fewerCasualties)
						{
							min >>= 1;
							max >>= 1;
						}

						// A fleet never loses more than twice the enemy count, so a fleet with no
						// enemies takes no losses.
						int cap = enemySize << 1;
						// The scale factor is the larger side divided by 25, capped at 4, and
						// applied only from 2 upward. At 60 ships, min, max and cap are doubled.
						int bonus = Mathf.Min(4, Mathf.Max(size, enemySize) / 25);

						if (bonus > 1)
						{
							min *= bonus;
							max *= bonus;
							cap *= bonus;
						}

						int val = mRandom.Range(min, max);
						if (val > cap) val = cap;

						if (fleet.faction.isPlayerControlled)
						{
							// The player's losses are scaled by difficulty: Normal halves them,
							// Easy keeps 75%, and Nightmare takes 125%.
							if (GameManager.challenge == GameManager.Challenge.Normal) val >>= 1;
							else if (GameManager.challenge == GameManager.Challenge.Easy) val = val * 75 / 100;
							else if (GameManager.challenge == GameManager.Challenge.Nightmare) val = val * 125 / 100;
						}
						if (val > 0) ModifyFleetSize(fleet, -val, true, true);
					}
				}

				if (anomaly == Anomaly.Plasma)
				{
					for (int i = 0; i < fleets.size; ++i)
					{
						Fleet fleet = fleets[i];
						if (fleet.size > 25)
						{
							// Plasma cuts every fleet above 25 ships back to 25, and the loss
							// counts in stats. The combat effect shows only if the player can see
							// the star.
							ModifyFleetSize(fleet, 25 - fleet.size, false, true);
							if (playerShipAlpha > 0.01f) peace = false;
						}
					}
				}
			}
			combatParticles.enableEmission = !peace;
			// The particle object stays active until its last particles die.
			combatParticles.gameObject.SetActive(!peace || combatParticles.IsAlive());
			yield return new WaitForSeconds(0.5f);
		}
	}

	static public int LimitAdd (int baseNumber, int addNumber, int maxNumber)
	{
		// Returns how much of addNumber fits under maxNumber. Example: base 45, add 10, max 50
		// gives 5. Base 55, add 3 gives 0.
		int val = baseNumber + addNumber;
		if (val < maxNumber) return addNumber;
		addNumber -= val - maxNumber;
		return (addNumber < 0) ? 0 : addNumber;
	}

	/// <summary>
	/// Modify the fleet size. Can specify the limit to see how many available ships there are before the cap is hit.
	/// </summary>

	public int ModifyFleetSize (Fleet fleet, int modifier, bool check, bool addToStats)
	{
		if (modifier == 0) return 0;

		if (modifier < 0)
		{
			// A removal larger than the fleet becomes a removal of the whole fleet. An empty fleet
			// returns 0.
			if (-modifier > fleet.size) modifier = -fleet.size;
			if (modifier > -1) return 0;
		}
		else if (check)
		{
			if (anomaly == Anomaly.Plasma)
			{
				// Under plasma the per-star cap is the lower of shipLimit and 25.
				modifier = LimitAdd(fleet.size, modifier, Mathf.Min(shipLimit, 25));
			}
			else
			{
				modifier = LimitAdd(fleet.size, modifier, shipLimit);
			}

			// The faction total is refreshed first, so the faction-wide cap uses a current count.
			fleet.faction.UpdateShipCount();
			modifier = LimitAdd(fleet.faction.ownedShips, modifier, fleet.faction.shipLimit);
		}

		if (modifier != 0)
		{
			if (addToStats)
			{
				if (modifier > 0)
				{
					// Stat counters take the change cast to ushort.
					fleet.faction.shipsCreated += (ushort)modifier;
				}
				else
				{
					fleet.faction.shipsLost += (ushort)-modifier;
				}
			}

			SetFleetSize(fleet, fleet.size + modifier);

			// The size is sent as ushort to the others. The local value is already set.
			if (!GameManager.isMenu) tno.Send(13, Target.OthersSaved, (ushort)fleet.faction.uid, (ushort)fleet.size);
			// The returned value is the change actually applied after clamping, not the requested
			// one.
			return modifier;
		}
		return 0;
	}

	/// <summary>
	/// Remove all ships that don't belong to the owner of this star system.
	/// Returns whether any ships were removed.
	/// </summary>

	public bool PurgeEnemies ()
	{
		bool isPurged = false;

		if (owner != null)
		{
			for (int i = 0; i < fleets.size; ++i)
			{
				Fleet fleet = fleets[i];

				if (fleet.faction != owner.faction && fleet.size > 0)
				{
					isPurged = true;
					// Purged ships are not counted as losses in stats.
					fleet.size = 0;
					if (!GameManager.isMenu) tno.Send(13, Target.OthersSaved, (ushort)fleet.faction.uid, (ushort)0);
				}
			}
		}
		return isPurged;
	}

	/// <summary>
	/// Update the fleet's ship count.
	/// </summary>

	[TNet.RFC(13)]
	private void SetFleetShips(ushort factionID, ushort ships)
	{
		Fleet fleet = GetFleet(factionID);
		if (fleet == null) return;
		SetFleetSize(fleet, ships);
	}

	/// <summary>
	/// Set the number of ships belonging to the specified fleet.
	/// </summary>

	void SetFleetSize (Fleet fleet, int size)
	{
		fleet.size = size;

		if (fleet.size > 0)
		{
			// lastPresence is refreshed whenever the fleet holds ships. It drives
			// recentlyVisitedByPlayer.
			fleet.lastPresence = GameTime.time;
		}

		if (size > 0 && fleet.faction == GameFaction.playerControlled)
		{
			mLastVisitedTime = GameTime.realTime;
			if (!visitedByPlayer)
			{
				visitedByPlayer = true;
				// The first player visit also flags the camera bounds as changed.
				GameCamera.boundsChanged = true;
			}
		}
	}

	/// <summary>
	/// Find the route connecting this system to the target, if any.
	/// </summary>

	HyperspaceRoute GetConnectingRoute (StarSystem target)
	{
		for (int i = 0; i < mRoutes.size; ++i)
		{
			HyperspaceRoute route = mRoutes[i];
			if (route.s1 == target || route.s2 == target) return route;
		}
		return null;
	}

	/// <summary>
	/// Clicking on the star system.
	/// </summary>

	void OnPress (bool isPressed)
	{
		// mPressed is static and shared by all stars. It holds the origin star for two-star cards
		// and is set only when the pressed star is highlighted.
		mPressed = (isPressed && shouldBeHighlighted) ? this : null;

		if (canControl)
		{
			Fleet fleet = GetFleet(ownerID);

			if (fleet != null && fleet.route != null)
			{
				StarSystem sys = fleet.route.GetRemoteSystem(this);
				SetArrowTarget(sys);
			}
		}
	}

	/// <summary>
	/// Double-click pings this system.
	/// </summary>

	void OnDoubleClick()
	{
		if (GameManager.gameType > GameManager.GameType.Hotseat)
		{
			Color32 clr = (GameFaction.playerControlled != null) ? GameFaction.playerControlled.color : Color.white;

			for (int i = 0; i < TNManager.players.size; ++i)
			{
				TNet.Player p = TNManager.players[i];

				// The ping is sent only to players controlling the same faction as the local
				// player, then shown locally.
				if (GameFaction.playerControlled == GameFaction.GetByPlayer(p.id))
				{
					if (!GameManager.isMenu) tno.Send("Ping", p, clr);
				}
			}
			Ping(clr);
		}
	}

	/// <summary>
	/// Used to trigger cards that have been selected in the UI, or change the system's route when one is clicked.
	/// </summary>

	void OnClick ()
	{
		// Touch ID -2 is routed to the ping handler rather than to card or route handling.
		if (UICamera.currentTouchID == -2)
		{
			OnDoubleClick();
		}
		else if (UIGameCard.canActivateSelected && canUseCard)
		{
			PlayPlayerCard(UIGameCard.selected.card, GameFaction.playerControlled);
		}
		else if (canControl)
		{
			Redirect(0u, true);
		}
	}

	/// <summary>
	/// Play the ping sound and effect on this system.
	/// </summary>

	[TNet.RFC] void Ping (Color32 color)
	{
		if (GamePrefabs.instance.pingSound != null) NGUITools.PlaySound(GamePrefabs.instance.pingSound);
		Mark(MarkType.Ping, color);
	}

	/// <summary>
	/// Changing the route happens when dragging from one StarSystem to another.
	/// </summary>

	void OnDrag (Vector2 delta)
	{
		if (mPressed == null && canControl)
		{
			StarSystem target = GetTargetSystemFromInput();

			if (target != null)
			{
				HyperspaceRoute route = GetConnectingRoute(target);

				if (route != null)
				{
					// If the target is our own star and it is sending ships down this same route
					// toward us, it is stopped first. Otherwise both ends would feed ships into
					// each other.
					if (target.ownerID == ownerID && target.owner.route == route)
					{
						target.Redirect(0u, true);
					}
					Redirect(target.tno.uid, true);
				}
			}
		}
	}

	/// <summary>
	/// When the selected card is dropped onto this star system, play it on this system.
	/// </summary>

	void OnDrop (GameObject source)
	{
		// The dragged-from star becomes the card's source for this drop only and is cleared
		// afterwards.
		mPressed = source.GetComponent<StarSystem>();

		if (UIGameCard.selected != null && canUseCard)
		{
			PlayPlayerCard(UIGameCard.selected.card, GameFaction.playerControlled);
		}

		mPressed = null;
	}

	/// <summary>
	/// Play the specified card, transferring info via RFC.
	/// </summary>

	public float PlayCard (Card card, GameFaction faction, StarSystem from, bool isPlayer = true)
	{
		if (from == null) from = this;

		if (TNManager.isInChannel && !GameManager.isMenu)
		{
			// Others receive the card through RFC 14, and the card is also activated locally.
			tno.Send(14, Target.Others, card.name, faction.uid, from.tno.uid, card.duration, isPlayer ? TNManager.playerID : 0);
		}

		ActivateCard(card, faction, from, card.duration, isPlayer ? TNManager.playerID : 0);
		// Returns the total time until the card can be played again.
		return card.duration + card.cooldown;
	}

	/// <summary>
	/// Activate the specified card and start the cooldown.
	/// </summary>

	void PlayPlayerCard (Card card, GameFaction faction)
	{
		PlayCard(card, faction, mPressed);
		UIGameCard.MarkAsUsed();
	}

	/// <summary>
	/// Activate the specified card.
	/// </summary>

	[TNet.RFC(14)]
	void OnPlayCard (string cardName, uint factionID, uint fromID, float duration, int pid)
	{
		Card card = CardDeck.GetCard(cardName);
		GameFaction faction = GameFaction.GetByID(factionID);
		if (card == null || faction == null) return;

		StarSystem from = Find(fromID);
		if (from == null) from = this;

		ActivateCard(card, faction, from, duration, pid);
	}

	/// <summary>
	/// Activate the card.
	/// </summary>

	void ActivateCard (Card card, GameFaction faction, StarSystem from, float duration, int pid)
	{
		bool recentlyVisited = (this.recentlyVisitedByPlayer || from.recentlyVisitedByPlayer);
		
		if (recentlyVisited) if (GamePrefabs.instance.abilitySound != null) NGUITools.PlaySound(GamePrefabs.instance.abilitySound);

		for (int i = 0; i < faction.cards.size; ++i)
		{
			GameCard gc = faction.cards[i];

			// The same exact card is already playing -- just reset its duration and continue to the next one
			if (gc.card == card && gc.faction == faction && gc.pid == pid)
			{
				gc.duration = duration;
				gc.source = from;
				gc.target = this;
				gc.isVisible = recentlyVisited;
				gc.Activate();
				return;
			}
		}

		// The card is not playing -- create a new card instance
		string name = "Card" + card.name;
		Type type = Type.GetType(name);

		if (type != null)
		{
			GameCard gc = Camera.main.gameObject.AddComponent(name) as GameCard;

			if (gc != null)
			{
				gc.card = card;
				gc.faction = faction;
				gc.duration = card.duration;
				gc.source = from;
				gc.target = this;
				gc.pid = pid;
				gc.isVisible = recentlyVisited;
				gc.Activate();
			}
		}
	}

	/// <summary>
	/// Convert the current touch position into the world space position that's clicked on.
	/// </summary>

	StarSystem GetTargetSystemFromInput ()
	{
		// The touch is projected onto the y = 0 plane. The neighbor whose flattened direction
		// makes the smallest angle with it wins, and disabled routes are skipped.
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.lastTouchPosition);
		Plane plane = new Plane(Vector3.up, 0f);
		float dist = 0f;

		if (plane.Raycast(ray, out dist))
		{
			Vector3 pos = ray.GetPoint(dist) - position;
			pos.y = 0;
			pos.Normalize();

			float bestAngle = 360f;
			StarSystem bestSys = null;

			for (int i = 0; i < mRoutes.size; ++i)
			{
				HyperspaceRoute route = mRoutes[i];
				if (!route.enabled) continue;

				StarSystem sys = route.GetRemoteSystem(this);

				if (sys != null)
				{
					Vector3 dir = (sys.position - position);
					dir.y = 0;
					dir.Normalize();

					float angle = Vector3.Angle(pos, dir);

					if (angle < bestAngle)
					{
						bestAngle = angle;
						bestSys = sys;
					}
				}
			}
			return bestSys;
		}
		return null;
	}

	/// <summary>
	/// Switch the target of the arrow to point at the specified star system.
	/// </summary>

	public void SetArrowTarget (StarSystem remote)
	{
		if (remote != null)
		{
			if (mArrow == null)
			{
				mArrow = NGUITools.AddChild(gameObject, GamePrefabs.instance.arrow).GetComponent<Arrow>();
			}

			mArrow.Show(this, remote);
		}
		else if (mArrow != null)
		{
			mArrow.Hide();
		}
	}

	/// <summary>
	/// Change the route locally and send a "change route" message to everyone.
	/// </summary>

	void Redirect (uint targetID, bool isPlayer)
	{
		if (!ChangeRoute(ownerID, targetID)) return;

		if (!GameManager.isMenu)
		{
			// Channels below 160 get RFC 10 without a player ID. Otherwise RFC 60 also records the
			// acting player.
			if (GameManager.channelVersion < 160)
				tno.Send(10, Target.AllSaved, (ushort)ownerID, targetID);
			else
				tno.Send(60, Target.AllSaved, (isPlayer ? TNManager.playerID : 0), (ushort)ownerID, targetID);
		}
	}

	/// <summary>
	/// Redirect the fleet present in this star system to follow the specified hyperspace route.
	/// </summary>
	[TNet.RFC(10)] void OnRedirect (ushort factionID, uint targetID) { ChangeRoute(factionID, targetID); }
	[TNet.RFC(60)] void OnRedirect (int pid, ushort factionID, uint targetID)
	{
		// Records who issued the last redirect and when.
		lastPlayer = (pid != 0) ? TNManager.GetPlayer(pid) : null;
		lastInteraction = Time.time;
		ChangeRoute(factionID, targetID);
	}

	/// <summary>
	/// Connect the route to a new one.
	/// </summary>

	bool ChangeRoute (uint factionID, uint targetID)
	{
		Fleet fleet = GetFleet(factionID);

		if (fleet == null) return false;

		// A target ID of 0 means the fleet stays put.
		if (targetID == 0)
		{
			if (fleet.route == null)
			{
				// Nothing to change here -- it's the same route
				return false;
			}
			else
			{
				// The fleet will now stay put
				fleet.route = null;
				SetArrowTarget(null);
			}
		}
		else
		{
			// First, find the target node the move will be targeted at
			TNObject to = TNObject.Find(targetID);
			if (to == null) return false;
			StarSystem sys = to.GetComponent<StarSystem>();

			// Does this route link these two star systems in any way?
			HyperspaceRoute route = GetConnectingRoute(sys);

			// Returning false when nothing changed keeps Redirect from sending a message. A target
			// with no connecting route also sets the route to null.
			if (fleet.route == route)
			{
				// Nothing to change here -- it's the same route
				return false;
			}
			else
			{
				// Set the new route
				fleet.route = route;

				// Only a player who can control this star sees the arrow.
				SetArrowTarget((canControl) ? sys : null);
			}
		}
		return true;
	}

	/// <summary>
	/// Periodically update the visual effect based on the number of ships I have.
	/// </summary>

	void Update()
	{
		Fleet fleet = attackingFleet;
		// Lerping by dt * 8 each frame gives an exponential approach to the target color.
		float delta = Time.deltaTime * 8;

		// Attacking aura
		if (fleet != null)
		{
			Color col = fleet.faction.color;
			// The attack aura is weighted by the attacker's control and by how visible the star is
			// to the player.
			col.a *= (fleet.control * 0.01f) * playerShipAlpha;
			auraColor = Color.Lerp(auraColor, col, delta);
		}
		else if (auraColor.a > 0.01f)
		{
			auraColor.a = Mathf.Lerp(auraColor.a, 0f, delta);
		}

		// Star color should indicate the owner
		if (owner != null)
		{
			starColor = Color.Lerp(starColor, owner.faction.color, delta);

			// Protective aura: shown while the owner's fleet stays put
			if (GameManager.gameStarted && owner.route == null)
			{
				Color clr = owner.faction.color;
				clr.a *= playerShipAlpha;
				protColor = Color.Lerp(protColor, clr, delta);
			}
			else
			{
				protColor.a = Mathf.Lerp(protColor.a, 0f, delta);
			}
		}
		else
		{
			starColor = Color.Lerp(starColor, mBaseColor, delta);
			protColor.a = Mathf.Lerp(protColor.a, 0f, delta);
		}

		for (int i = 0; i < fleets.size; ++i)
		{
			Fleet fleet2 = fleets[i];
			// Visible ships are capped at 100. With an emission rate of sh divided by lifetime,
			// about sh particles stay alive.
			float sh = playerShipAlpha * Mathf.Min(100, fleet2.size);

			// Create the emitter as needed
			if (fleet2.particles == null && sh > 0f)
			{
				fleet2.particles = NGUITools.AddChild(gameObject, GamePrefabs.instance.shipEmitter).particleSystem;
				fleet2.particles.startColor = fleet2.faction.color;
				fleet2.particles.transform.rotation = GamePrefabs.instance.shipEmitter.transform.rotation;
				fleet2.particles.transform.localPosition = new Vector3(0f, 0f, 0f);
			}

			// If the emitter is present, just let it keep playing until the last particle dies
			if (fleet2.particles != null)
			{
				if (sh > 1f)
				{
					fleet2.particles.emissionRate = sh / fleet2.particles.startLifetime;
					// The emitter rises 0.01 per ship, up to 0.95.
					fleet2.particles.transform.localPosition = new Vector3(0f, Mathf.Min(0.95f, fleet2.size * 0.01f), 0f);
					fleet2.particles.gameObject.SetActive(true);
				}
				else
				{
					fleet2.particles.emissionRate = 0f;
					if (fleet2.particles.particleCount == 0) fleet2.particles.gameObject.SetActive(false);
				}
			}
		}

		// Update the GUI highlight alpha
		mHighlightAlpha = shouldBeHighlighted ?
			Mathf.Lerp(mHighlightAlpha, 1, GameTime.realDelta * 8) :
			Mathf.Lerp(mHighlightAlpha, 0, GameTime.realDelta * 12);

		if (GameFaction.playerControlled == null) return;

		// Update the visibility
		if (owner != null)
		{
			// If the player owns this star system, it's automatically visited
			if (owner.faction == GameFaction.playerControlled)
			{
				mLastVisitedTime = GameTime.realTime;
			}
			else
			{
				CardStealth cs = ownerFaction.GetCard<CardStealth>();
				CardSpy enemyCS = (GameFaction.playerControlled != null) ? GameFaction.playerControlled.GetCard<CardSpy>() : null;

				if (enemyCS != null)
				{
					// If spy is used and stealth card is playing, they cancel each other out
					if (enemyCS.target.ownerFaction == ownerFaction)
					{
						if (cs != null)
						{
							enemyCS = null;
							cs = null;
						}
					}
					else
					{
						// Spying does nothing against a system that isn't owned by the faction the spy card targets
						enemyCS = null;
					}
				}

				if (cs == null)
				{
					mHidden = false;

					// If spy card is present, the player has visited this star
					if (enemyCS != null)
					{
						visitedByPlayer = true;
						mLastVisitedTime = GameTime.realTime;
					}
					else if (GetFleet(GameFaction.playerControlled).size > 0)
					{
						mLastVisitedTime = GameTime.realTime;
					}
				}
				else
				{
					// The owner has a stealth card playing -- owner's ships should not be revealed
					mHidden = true;
				}
			}
		}
		else
		{
			mHidden = false;

			if (GetFleet(GameFaction.playerControlled).size > 0)
				mLastVisitedTime = GameTime.realTime;
		}
	}

	/// <summary>
	/// Final touches on the routes' alpha values.
	/// </summary>

	void LateUpdate()
	{
		// A star stays visible for one real second after it was last seen. Routes fade in over
		// 0.25s and fade out over 2s.
		bool isVisible = (!mHidden && mLastVisitedTime + 1f > GameTime.realTime);

		if (isVisible)
		{
			mRouteAlpha += GameTime.realDelta * 4f;
			if (mRouteAlpha > 1f) mRouteAlpha = 1f;
		}
		else
		{
			mRouteAlpha -= GameTime.realDelta * 0.5f;
			if (mRouteAlpha < 0f) mRouteAlpha = 0f;
		}
	}

	/// <summary>
	/// Military presence is the number of ships in this system belonging to the specified faction,
	/// as well as the number of friendly ships in hyperspace being moved to this star system.
	/// </summary>

	int GetMilitaryPresence (uint factionID)
	{
		int val = GetFleet(factionID).size;
		if (ownerID == factionID) val = val * 11 / 7;
		// Matches the 11/7 owner bonus used in CalculateGreatestEnemy.
		return (val + Hyperspace.CountIncomingShips(this, factionID));
	}

	/// <summary>
	/// Find out how many ships the specified faction has, as well as whoever is the enemy with the most a strength.
	/// </summary>

	Fleet GetMilitaryPresence (uint factionID, out int friendly, out int enemy)
	{
		Fleet fleet = GetFleet(factionID);

		if (fleet == null)
		{
			friendly = 0;
			enemy = 0;
			return null;
		}

		friendly = fleet.size;

		if (ownerID == factionID)
		{
			// Owners get a defensive bonus
			friendly = friendly * 11 / 7;
		}

		friendly += Hyperspace.CountIncomingShips(this, factionID);
		return CalculateGreatestEnemy(factionID, out enemy);
	}

	/// <summary>
	/// How much the AI wants this star.
	/// </summary>

	int GetMilitaryPriority (uint factionID)
	{
		int friendly, enemy;
		GetMilitaryPresence(factionID, out friendly, out enemy);

		int advantage = friendly - enemy;
		int priority = 0;

		// Count nearby systems
		int nfriendly, nenemy, nneutral;
		CountNearbySystems(factionID, out nfriendly, out nenemy, out nneutral, this);

		// Own stars surrounded only by friendly stars need no help
		if (ownerID == factionID && nenemy == 0 && nneutral == 0) return -1000;

		// Unowned planets have a higher priority
		priority += nneutral * 5;

		if (ownerID == factionID)
		{
			// Friendly stars bordering enemies have high priority for defense
			priority += nenemy * 10;
		}
		else if (owner != null && friendly == 0)
		{
			// Enemy stars have a lower attack priority if they have other enemy stars around
			priority -= nenemy * 3;
		}

		// Stars with many ships don't need help
		if (advantage > 4) priority -= Mathf.Max(0, advantage);

		// Own stars should increase the priority
		if (ownerID == factionID)
		{
			if (advantage < 0)
			{
				if (advantage < -20)
				{
					priority -= 25;
				}
				else
				{
					priority += 10;
				}
			}

			// For defensive purposes, and positioning, my stars should be taking a break at some point
			if (advantage > 50)
			{
				priority -= 75;
			}

			// Even more -- uber defensive, to conserve ships, and reposition them
			if (advantage > 80)
			{
				priority -= 150;
			}
		}
		else
		{
			// The higher the enemy count is, the lower the priority to grab it, since I can't hold all fronts
			if (enemy < 5) priority += 25;
			else if (advantage < -20) priority -= 50;
		}
		return priority;
	}

	/// <summary>
	/// Look for new routes to follow, if possible.
	/// </summary>

	IEnumerator UpdateAI ()
	{
		for (; ; )
		{
			if (TNManager.isHosting && isAIControlled)
			{
				if (owner == null)
				{
					// No one owns this planet -- there is nothing to do
					Redirect(0u, false);
				}
				else
				{
					int myStrength, enemyStrength;
					GetMilitaryPresence(ownerID, out myStrength, out enemyStrength);
					int myPriority = GetMilitaryPriority(ownerID);

					// If the enemies are too close, retreat
					if (enemyStrength != 0 && myStrength < enemyStrength + 5)
					{
						Redirect(0u, false);
					}
					else
					{
						// Look throughout the neighboring star systems
						int highestNeed = myPriority;
						StarSystem target = null;

						// Handle single-route systems
						if (mRoutes.size == 1)
						{
							// A star with a single route always targets its only neighbor.
							target = mRoutes[0].GetRemoteSystem(this);
						}
						else
						{
							// Stronger focus on higher priority
							for (int i = 0; i < mRoutes.size; ++i)
							{
								HyperspaceRoute route = mRoutes[i];
								StarSystem sys = route.GetRemoteSystem(this);
								int priority = sys.GetMilitaryPriority(ownerID);

								// Ignore systems already covered
								if (priority < myPriority) continue;

								// Try to find the highest need
								if (highestNeed < priority)
								{
									highestNeed = priority;
									target = sys;
								}
							}

							// If all systems are covered, find a fleet that's closer to the enemy than me
							if (target == null)
							{
								// The fallback sends ships toward the neighbor whose fleet reports
								// the highest threat.
								int highestThreat = owner.threatLevel;

								for (int i = 0; i < mRoutes.size; ++i)
								{
									HyperspaceRoute route = mRoutes[i];
									StarSystem sys = route.GetRemoteSystem(this);
									int remoteThreat = sys.GetFleet(ownerFaction).threatLevel;

									if (highestThreat < remoteThreat)
									{
										highestThreat = remoteThreat;
										target = sys;
									}
								}
							}
						}
						Redirect((target != null) ? target.tno.uid : 0u, false);
					}
				}
			}
			yield return new WaitForSeconds(mRandom.Range(0.9f, 1.1f));
		}
	}

	/// <summary>
	/// Disable the star system and destroy its visible ships.
	/// </summary>

	public void Disable()
	{
		// Others are sent the saved disable message, then the local copy is disabled.
		if (!GameManager.isMenu) tno.Send("DisableSelf", Target.OthersSaved);
		DisableSelf();
	}

	/// <summary>
	/// Disable the star system and destroy its visible ships.
	/// </summary>
	[RFC] void DisableSelf () { gameObject.SetActive(false); }
}
