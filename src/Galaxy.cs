using UnityEngine;
using TNet;
using System;

/// <summary>
/// Galaxy generation script. The hosting player generates the galaxy and sends star positions to other players.
/// </summary>

[ExecuteInEditMode]
public class Galaxy : TNBehaviour
{
	private static Galaxy mInst;

	public GameObject   starPrefab;
	public GameObject	starRoot;
	public GameObject	routeRoot;
	public Renderer		background;
	public Material[]	materials;
	public float		chaos;

	static public bool isValid = false;
	private int mSeed;
	public float galaxyScale = 1f;
	public int innerRoutes = 4;
	public int outerRoutes = 1;
	public AnimationCurve routeCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

	public static Galaxy instance	{ get { return mInst; } }
	public int seed					{ get { return mSeed; } }

	void Awake () { mInst = this; }
	void OnDestroy () { mInst = null; isValid = false; }

	int mStarCount = 32;
	int mPlayerCount = 6;
	int mPlayersPerTeam = 2;

	void LoadPlayerPrefs ()
	{
		var s = PlayerPrefs.GetString("Seed", "0");
		Int32.TryParse(s, out mSeed);

		s = PlayerPrefs.GetString("Players", "3");

		if		(s == "2")  { mPlayerCount = 2; mPlayersPerTeam = 1; }
		else if (s == "3")  { mPlayerCount = 3; mPlayersPerTeam = 1; }
		else if (s == "4")  { mPlayerCount = 4; mPlayersPerTeam = 1; }
		else if (s == "5")  { mPlayerCount = 5; mPlayersPerTeam = 1; }
		else if (s == "6")  { mPlayerCount = 6; mPlayersPerTeam = 1; }
		else if (s == "2 vs 2") { mPlayerCount = 4; mPlayersPerTeam = 2; }
		else if (s == "3 vs 3") { mPlayerCount = 6; mPlayersPerTeam = 3; }
		else if (s == "2 vs 2 vs 2") { mPlayerCount = 6; mPlayersPerTeam = 2; }

		s = Application.loadedLevelName;

		if (s == "Small")
		{
			mStarCount = 15;
		}
		else if (s == "Medium" || s == "Defensible")
		{
			mStarCount = 23;
		}
		else
		{
			mStarCount = 32;
		}
	}

	/// <summary>
	/// Create the galaxy right away when not playing in a multiplayer channel.
	/// </summary>

	void Start ()
	{
		if (Application.isPlaying && !TNManager.isInChannel && !TNManager.isJoiningChannel)
		{
			LoadPlayerPrefs();
			CreateNow();
		}
	}

	void OnNetworkJoinChannel (bool result, string message)
	{
		if (GameManager.isMenu) return;

		if (result && TNManager.isHosting)
		{
			LoadPlayerPrefs();
			CreateNow();
			LobbyChat.AdvertiseGame();
		}
	}

	/// <summary>
	/// Setup a galaxy with the specified seed.
	/// NOTE: Only useful for single-player games.
	/// </summary>

	static public void Create (int inSeed)
	{
		instance.mSeed = inSeed;
		instance.CreateNow();
	}

	/// <summary>
	/// Collect all nearby star systems.
	/// </summary>

	static void Collect (StarSystem sys, List<StarSystem> near, float galaxyScale)
	{
		near.Clear();

		for (int b = 0; b < StarSystem.list.size; ++b)
		{
			StarSystem dest = StarSystem.list[b];
			if (dest == sys) continue;

			if (HyperspaceRoute.CanCreate(sys, dest, galaxyScale))
				near.Add(dest);
		}
	}

	/// <summary>
	/// Trim systems that are no longer necessary.
	/// </summary>

	static void Trim (StarSystem sys, List<StarSystem> near, float galaxyScale)
	{
		for (int b = near.size; b > 0; )
		{
			if (!HyperspaceRoute.CanCreate(sys, near[--b], galaxyScale))
				near.RemoveAt(b);
		}
	}

	/// <summary>
	/// Get the distance to the specified system.
	/// </summary>

	static float GetDistance (StarSystem sys)
	{
		Vector3 pos = sys.position;
		float dx = Mathf.Abs(pos.x - center.x);
		float dz = Mathf.Abs(pos.z - center.z);
		return Mathf.Sqrt(dx * dx + dz * dz);
	}

	/// <summary>
	/// Sort stars by distance from center.
	/// </summary>

	static int CompareByDistance (StarSystem s1, StarSystem s2)
	{
		return GetDistance(s1).CompareTo(GetDistance(s2));
	}

	static Vector3 center = Vector3.zero;

	/// <summary>
	/// Generate a more or less random seed.
	/// </summary>

	static public int GenerateRandomSeed () { return (int)(DateTime.Now.Ticks % 1000000); }

	/// <summary>
	/// Check to see if something is too close to any known star.
	/// </summary>

	static bool IsTooCloseToStar (Vector3 pos, int maxIndex, float galaxyScale)
	{
		// The minimum spacing grows from 3 to 4 (times galaxyScale) with distance from the origin,
		// saturating at radius 8. Halfway between dist and dist squared makes the growth ease in
		// slowly.
		float dist = Mathf.Clamp01(pos.magnitude / 8.0f);
		dist = Mathf.Lerp(dist, dist * dist, 0.5f);

		float dtrg = Mathf.Lerp(3f, 4f, dist) * galaxyScale;

		for (int b = 0; b < maxIndex; ++b)
		{
			StarSystem sys = StarSystem.list[b];
			if (sys.enabled && Vector3.Distance(sys.position, pos) < dtrg)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Create the galaxy.
	/// </summary>

	void CreateNow ()
	{
		// A seed of zero means none was chosen; menu galaxies always get a fresh seed, so they
		// never repeat a saved one.
		if (mSeed == 0 || GameManager.isMenu) mSeed = GenerateRandomSeed();
		GameManager.random.SetSeed((uint)mSeed);
		center = Vector3.zero;

		// Destroy all existing routes
		HyperspaceRoute.RemoveAll();

		// Shuffle
		for (int i = 0; i < StarSystem.list.size; ++i)
		{
			int rand = GameManager.random.Range(0, StarSystem.list.size);

			if (i != rand)
			{
				StarSystem temp = StarSystem.list[rand];
				StarSystem.list[rand] = StarSystem.list[i];
				StarSystem.list[i] = temp;
			}
		}

		// Disable non-choosen star systems
		while (StarSystem.list.size > mStarCount)
		{
			StarSystem sys = StarSystem.list[0];
			sys.Disable();
		}

		PositionStars();
		CreateRoutes();

		if (GameFaction.list.size > 0)
		{
			GameFaction.list.Sort(CompareFactions);

			for (int i = 0; i < GameFaction.list.size; ++i)
				GameFaction.list[i].ChooseRandomAI();

			bool success = false;
			// Sorted by distance from center so that ChooseStartingPoints, which scans from the
			// end of the list, tries the outermost systems first.
			StarSystem.list.Sort(CompareByDistance);

			// Relinquish control over all systems
			for (int i = 0; i < StarSystem.list.size; ++i)
			{
				StarSystem sys = StarSystem.list[i];
				sys.RelinquishFactionControl();
			}

			// Try to choose starting points where factions are spaced out
			for (int spacing = 5; !success && spacing > 0; --spacing)
			{
				if (ChooseStartingPoints(spacing))
				{
					// In a team game all players of the same team start out near each other
					if (mPlayersPerTeam > 1)
					{
						int teams = mPlayerCount / mPlayersPerTeam;
			
						if (teams > 1)
						{
							for (int i = 0; i < StarSystem.list.size; ++i)
							{
								StarSystem sys = StarSystem.list[i];
								if (sys.controllingFaction == null) continue;
					
								int fac = GetFactionIndex(sys.controllingFaction);
					
								// Folds faction indices onto the first 'teams' factions. For
								// example, with 6 players in teams of 2 there are 3 teams, so
								// faction 4 becomes 1 and faction 5 becomes 2. The systems of
								// factions at index 'teams' and above are reassigned to their
								// teammates.
								if (fac >= teams)
								{
									while (fac >= teams) fac -= teams;
									sys.controllingFaction = GameFaction.list[fac];
								}
							}
						}
					}

					// Assign control over this system to the faction
					for (int i = 0; i < StarSystem.list.size; ++i)
					{
						StarSystem sys = StarSystem.list[i];
						if (sys.controllingFaction != null)
							sys.AssumeFactionControl(sys.controllingFaction);
					}
					success = true;
					break;
				}
			}
		}

		isValid = true;
		// OthersSaved keeps the call on the server, so players who join later also receive it.
		if (!GameManager.isMenu) tno.Send("SetValid", Target.OthersSaved);
	}

	[RFC] void SetValid () { isValid = true; }

	/// <summary>
	/// Get the index of the specified game faction
	/// </summary>

	static int GetFactionIndex(GameFaction fac)
	{
		for (int i = 0; i < GameFaction.list.size; ++i)
			if (GameFaction.list[i] == fac) return i;
		return -1;
	}

	/// <summary>
	/// Used for sorting the faction list by their ID.
	/// </summary>

	static int CompareFactions (GameFaction f1, GameFaction f2) { return f1.uid.CompareTo(f2.uid); }

	/// <summary>
	/// Calculate star system positions.
	/// </summary>

	void PositionStars ()
	{
		// Systems are placed on rings whose radius grows by 2 per pass. Each ring holds about
		// circumference/5 systems; for example, at step 5 that is round(31.4/5) = 6 systems,
		// spaced 60 degrees apart.
		int i = 0;
		float step = 1f;
		float maxZ = 12f * galaxyScale;

		while (i < StarSystem.list.size)
		{
			float circumference = step * Mathf.PI * 2f;
			int count = Mathf.RoundToInt(circumference / 5f);
			if (count < 1) count = 1;
			float starStep = 360f / count;

			float angle = GameManager.random.Range(0f, 360f);
			int fails = 0;

			for (int b = 0; b < count && i < StarSystem.list.size; ++b)
			{
				StarSystem sys = StarSystem.list[i];

				float distance = step + GameManager.random.Range(-1f, +1f);
				float offset = starStep * 0.25f;
				float rang = Mathf.Deg2Rad * GameManager.random.Range(angle - offset, angle + offset);
				float x = Mathf.Sin(rang) * distance;
				float z = Mathf.Cos(rang) * distance;
				angle += starStep;

				Vector3 pos = new Vector3(x * galaxyScale, 0f, z * galaxyScale);

				// Candidates are rejected if they are beyond maxZ on the depth axis or too close
				// to a system already placed. After more than 20 rejections the ring is abandoned
				// and the next, larger ring is tried.
				if (Mathf.Abs(z) < maxZ && !IsTooCloseToStar(pos, i, galaxyScale))
				{
					sys.position = pos;
					++i;
				}
				else
				{
					angle += starStep * 0.25f;

					if (++fails > 20)
						break;
				}
			}
			step += 2f;
		}

		GameCamera.boundsChanged = true;

		if (background != null)
		{
			int index = GameManager.random.Range(0, materials.Length);
			background.material = materials[index];

			if (TNManager.isInChannel)
			{
				// Positions are packed as x,z pairs, so pos has twice the length of ids, and index
				// i maps to entries 2i and 2i+1.
				uint[] ids = new uint[StarSystem.list.size];
				float[] pos = new float[StarSystem.list.size*2];

				for (i = 0; i < StarSystem.list.size; ++i)
				{
					StarSystem sys = StarSystem.list[i];
					ids[i] = sys.tno.uid;
					pos[i*2]	= sys.position.x;
					pos[i*2+1]	= sys.position.z;
				}

				if (!GameManager.isMenu) tno.Send(20, Target.OthersSaved, ids, pos, (byte)index);
			}
		}
	}

	/// <summary>
	/// Helper function that sets the position of a system.
	/// </summary>

	[RFC(20)]
	void OnStarPos (uint[] ids, float[] pxs, byte bgIndex)
	{
		// The index is checked before use because it arrives from another peer.
		if (bgIndex < materials.Length) background.material = materials[bgIndex];

		for (int i = 0; i < ids.Length; ++i)
		{
			StarSystem sys = StarSystem.Find(ids[i]);
			sys.position = new Vector3(pxs[i*2], 0f, pxs[i*2+1]);
		}
		GameCamera.boundsChanged = true;
	}

	/// <summary>
	/// Calculate routes between stars.
	/// </summary>

	void CreateRoutes ()
	{
		Bounds b;
		b = new Bounds();

		for (int i = 0; i < StarSystem.list.size; ++i)
		{
			StarSystem sys = StarSystem.list[i];
			b.Encapsulate(sys.position);
		}

		// An extent of zero means the systems cover no area, so no routes are built. The 1.2
		// margin keeps the outermost factor below 1.
		float ext = Mathf.Max(b.extents.x, b.extents.z);
		if (ext == 0f) return;
		ext *= 1.2f;

		Vector3 c = b.center;
		List<StarSystem> near = new List<StarSystem>();
		StarSystem.list.Sort(CompareByDistance);

		for (int i = 0; i < StarSystem.list.size; ++i)
		{
			 StarSystem src = StarSystem.list[i];

			// The shared static center is reset to the bounds center before measuring src. It is
			// then moved to a point 20% of the way from src toward the bounds center, so nearby
			// candidates are sorted by distance from src, slightly biased toward the middle.
			center = c;
			float dist = GetDistance(src);
			float factor = Mathf.Clamp01(dist / ext);
			factor = routeCurve.Evaluate(factor);
			// Inner systems get up to innerRoutes routes and outer ones fade toward outerRoutes,
			// shaped by routeCurve.
			int maxRoutes = Mathf.RoundToInt(Mathf.Lerp(innerRoutes, outerRoutes, factor));

			Collect(src, near, galaxyScale);
			center = Vector3.Lerp(src.position, center, 0.2f);
			near.Sort(CompareByDistance);

			while (src.routes.size < maxRoutes && near.size > 0)
			{
				// Pick the closest system, or once a route exists, sometimes a random nearby system
				int rand = (src.routes.size > 0) && (chaos > 0f) && (GameManager.random.value < chaos) ?
					GameManager.random.Range(0, near.size) : 0;

				HyperspaceRoute.Create(src, near[rand]);
				near.RemoveAt(rand);

				// After each new route, candidates that HyperspaceRoute.CanCreate now refuses are
				// dropped.
				if (src.routes.size < maxRoutes) Trim(src, near, galaxyScale);
			}
		}

		center = c;
		Hyperspace.SyncRoutes();
	}

	/// <summary>
	/// Choose starting points for factions.
	/// </summary>

	bool ChooseStartingPoints (int spacing)
	{
		// This clamps the stored player count to the number of factions, so later team math uses
		// the clamped value.
		if (mPlayerCount > GameFaction.list.size)
			mPlayerCount = GameFaction.list.size;

		int i = StarSystem.list.size;

		for (int f = 0; f < mPlayerCount; ++f)
		{
			GameFaction fac = GameFaction.list[f];

			while (true)
			{
				if (i == 0)
				{
					for (int b = 0; b < StarSystem.list.size; ++b)
						StarSystem.list[b].controllingFaction = null;
					return false;
				}

				StarSystem sys = StarSystem.list[--i];

				// Don't claim nebulae as home systems
				if (sys.anomaly == StarSystem.Anomaly.Nebula) continue;

				// A home system needs at least two routes, must be unclaimed, and must have no
				// other faction within 'spacing' jumps.
				if (sys.controllingFaction == null && sys.routes.size > 1 && !IsNearEnemy(sys, fac, spacing))
				{
					sys.controllingFaction = fac;
					// Restarts the scan from the outer end of the list for the next faction.
					i = StarSystem.list.size;
					break;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Get the average position of all controlled star systems. It may not necessarily center the view on all the other star systems.
	/// Instead it shows where most of the player's resources will be located.
	/// </summary>

	static Vector3 GetKnownCenter ()
	{
		Vector3 center = Vector3.zero;
		int count = 0;

		if (StarSystem.list.size > 0)
		{
			for (int i = 0; i < StarSystem.list.size; ++i)
			{
				StarSystem sys = StarSystem.list[i];
				if (sys.controllingFaction != null)
				{
					center += sys.position;
					++count;
				}
			}
			if (count > 0) center *= (1f / count);
		}
		return center;
	}

	/// <summary>
	/// Convenience function.
	/// </summary>

	static bool IsNearEnemy (StarSystem sys, GameFaction fac, int spacing)
	{
		List<StarSystem> exclude = new List<StarSystem>();
		exclude.Add(sys);
		return IsNearEnemy(sys, fac, exclude, spacing);
	}

	/// <summary>
	/// Whether the specified star system is within 'spacing' jumps of an enemy.
	/// </summary>

	static bool IsNearEnemy (StarSystem sys, GameFaction fac, List<StarSystem> exclude, int spacing)
	{
		if (spacing > 0)
		{
			List<StarSystem> neighbors = new List<StarSystem>();

			for (int i = 0; i < sys.routes.size; ++i)
			{
				StarSystem rem = sys.routes[i].GetRemoteSystem(sys);

				// The exclude list is shared through the recursion, so each system is visited at
				// most once per query.
				if (!exclude.Contains(rem))
				{
					if (rem.controllingFaction != null && rem.controllingFaction != fac)
						return true;

					neighbors.Add(rem);
					exclude.Add(rem);
				}
			}

			for (int i = 0; i < neighbors.size; ++i)
			{
				StarSystem next = neighbors[i];
				if (IsNearEnemy(next, fac, exclude, spacing - 1)) return true;
			}
		}
		return false;
	}
}
