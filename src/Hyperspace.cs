using UnityEngine;
using TNet;

/// <summary>
/// Hyperspace class manages interstellar travel by flying ships in.
/// </summary>

public class Hyperspace : TNBehaviour
{
	/// <summary>
	/// Represents a ship flying in.
	/// </summary>

	public class Ship
	{
		public uint factionID;
		public StarSystem from;
		public StarSystem to;
		public float startTime;
		public float endTime;
		public float travelTime;

		/// <summary>
		/// Number of ships this entry carries, so one entry can stand for a whole group.
		/// </summary>
		public int size = 1;

		GameFaction mFaction;

		public GameFaction faction
		{
			get
			{
				if (mFaction == null) mFaction = GameFaction.GetByID(factionID);
				return mFaction;
			}
		}
	}

	static public List<Ship> ships = new List<Ship>();
	static Hyperspace mInstance;

	/// <summary>
	/// Count all incoming ship of the specified faction.
	/// </summary>

	static public int CountIncomingShips (StarSystem target, uint factionID)
	{
		int ret = 0;

		for (int i = 0; i < ships.size; ++i)
		{
			Ship ship = ships[i];

			if (ship.to == target && ship.factionID == factionID)
			{
				// Sums ship sizes. An entry of size 3 counts as 3.
				ret += ship.size;
			}
		}
		return ret;
	}

	/// <summary>
	/// Count all incoming ship of the specified faction.
	/// </summary>

	static public void CountIncomingShips (StarSystem target, uint factionID, out int friendly, out int enemy)
	{
		friendly = 0;
		enemy = 0;

		for (int i = 0; i < ships.size; ++i)
		{
			Ship ship = ships[i];

			if (ship.to == target)
			{
				// Every faction other than the given one counts as enemy.
				if (ship.factionID != factionID)
				{
					enemy += ship.size;
				}
				else
				{
					friendly += ship.size;
				}
			}
		}
	}

	/// <summary>
	/// Register this instance.
	/// </summary>

	void Awake () { mInstance = this; }

	/// <summary>
	/// Clear the ships list when this instance gets destroyed.
	/// </summary>

	void OnDestroy () { ships.Clear(); }

	/// <summary>
	/// Update the positions of all ships.
	/// </summary>

	void Update ()
	{
		float time = Time.time;

		// The index only advances when nothing is removed, so the entry shifted into slot i is
		// checked as well.
		for (int i = 0; i < ships.size; )
		{
			Ship ship = ships[i];

			if (ship.endTime < time)
			{
				// Only the host adds arriving ships to fleets. Clients just drop the ship from the
				// list.
				if (TNManager.isHosting)
				{
					StarSystem.Fleet fleet = ship.to.GetFleet(ship.factionID);
					ship.to.ModifyFleetSize(fleet, ship.size, false, false);
				}

				ships.RemoveAt(i);
			}
			else ++i;
		}
	}

	/// <summary>
	/// Calculate the travel time between the two systems.
	/// </summary>

	static public float GetTravelTime (StarSystem from, StarSystem to)
	{
		// Travel time equals the distance between the systems. AddShips scales it by its own
		// factor.
		return (Vector3.Distance(from.position, to.position));
	}

	/// <summary>
	/// Create a ship from the 'source' and have it fly towards the 'target'. It will be destroyed upon arrival.
	/// </summary>

	static public void AddShips (int count, uint factionID, StarSystem from, StarSystem to, float travelTime)
	{
		// The argument is a factor per unit of distance. For example, 0.5 × distance 8 gives 4
		// seconds.
		travelTime = travelTime * GetTravelTime(from, to);

		// In the menu the ships are added locally with no network call.
		if (GameManager.isMenu)
		{
			mInstance.OnAddShips((byte)count, (ushort)factionID, from.tno.uid, to.tno.uid, travelTime);
		}
		else
		{
			// Target.All includes the sender, so the host also runs OnAddShips. The count is cast
			// to byte, so it must lie within 0–255.
			mInstance.tno.Send(cmdAdd, Target.All, (byte)count, (ushort)factionID, from.tno.uid, to.tno.uid, travelTime);
		}
	}

	/// <summary>
	/// The RFC ID to use for adding ships in hyperspace.
	/// </summary>

	const byte cmdAdd = 15;

	/// <summary>
	/// Add ships to the specified system.
	/// </summary>

	[RFC(cmdAdd)]
	void OnAddShips (byte count, ushort factionID, uint fromID, uint toID, float duration)
	{
		StarSystem from = TNObject.Find(fromID).GetComponent<StarSystem>();
		StarSystem to = TNObject.Find(toID).GetComponent<StarSystem>();

		// Create the ship object
		Ship ship = new Ship();
		ship.size = count;
		ship.factionID = factionID;
		ship.from = from;
		ship.to = to;
		ship.startTime = Time.time;
		// Each peer uses its own Time.time, so arrival is measured from when the message is
		// received.
		ship.endTime = Time.time + duration;
		ship.travelTime = duration;

		// Add the ship to the list
		ships.Add(ship);
	}

	/// <summary>
	/// If the channel becomes joined and this instance is hosting, inform the clients of the routes.
	/// </summary>

	void OnNetworkJoinChannel (bool result, string message)
	{
		if (GameManager.isMenu) return;

		if (TNManager.isHosting)
		{
			SyncRoutes();
		}
	}

	/// <summary>
	/// Count all ships in the hyperspace belonging to the specified faction.
	/// </summary>

	static public int CountShips (uint factionID)
	{
		int count = 0;

		for (int i = 0; i < ships.size; ++i)
		{
			if (ships[i].factionID == factionID)
			{
				count += ships[i].size;
			}
		}

		return count;
	}

	/// <summary>
	/// Syncing routes to other players allows clients to find out which system is where.
	/// </summary>

	static public void SyncRoutes ()
	{
		if (mInstance != null && TNManager.isInChannel)
		{
			bool canUseLargeUIDs = false; // Large UIDs go to 65536, but create a large data set. Small UIDs only go to 255. It's a trade-off.

			for (int i = 0; i < HyperspaceRoute.list.size; ++i)
			{
				HyperspaceRoute route = HyperspaceRoute.list[i];

				if (route && route.s1.tno.uid > 255 || route.s2.tno.uid > 255)
				{
					canUseLargeUIDs = true;
					break;
				}
			}

			if (canUseLargeUIDs)
			{
				List<uint> list = new List<uint>();

				for (int i = 0; i < HyperspaceRoute.list.size; ++i)
				{
					HyperspaceRoute route = HyperspaceRoute.list[i];

					if (route)
					{
						list.Add(route.s1.tno.uid);
						list.Add(route.s2.tno.uid);
					}
				}

				if (!GameManager.isMenu)
				{
					// OthersSaved keeps the message on the server, so players who join later
					// receive the route list too.
					mInstance.tno.Send((byte)18, Target.OthersSaved, list.ToArray());
				}
			}
			else
			{
				List<byte> list = new List<byte>();

				for (int i = 0; i < HyperspaceRoute.list.size; ++i)
				{
					HyperspaceRoute route = HyperspaceRoute.list[i];

					if (route)
					{
						// No uid is above 255 here (see canUseLargeUIDs above), so a byte holds each one.
						list.Add((byte)route.s1.tno.uid);
						list.Add((byte)route.s2.tno.uid);
					}
				}

				if (!GameManager.isMenu)
				{
					mInstance.tno.Send((byte)19, Target.OthersSaved, list.ToArray());
				}
			}
		}
	}

	/// <summary>
	/// Callback triggered when the remote player tells this system to build a set of routes.
	/// </summary>

	[RFC(18)]
	void OnRouteList (uint[] routes)
	{
		for (int i = 0; i < HyperspaceRoute.list.size; ++i)
		{
			// Every route is marked unused first. Create sets the flag again for each route in the
			// list, and the rest are destroyed below.
			HyperspaceRoute.list[i].isInUse = false;
		}

		for (int i = 0; i < routes.Length; )
		{
			// Entries come in pairs, one pair per route with both system uids.
			StarSystem s1 = StarSystem.Find(routes[i++]);
			StarSystem s2 = StarSystem.Find(routes[i++]);

			if (s1 != null && s2 != null)
			{
				HyperspaceRoute.Create(s1, s2);
			}
			else
			{
				Debug.LogError("Hyperspace route was not found!");
			}
		}

		// Walks backwards so removals never shift entries that are still to be visited.
		for (int i = HyperspaceRoute.list.size; i > 0; )
		{
			HyperspaceRoute route = HyperspaceRoute.list[--i];

			if (!route.isInUse)
			{
				GameObject.Destroy(route.gameObject);
			}
		}
	}

	/// <summary>
	/// Callback triggered when the remote player tells this system to build a set of routes.
	/// </summary>

	[RFC(19)]
	void OnRouteList (byte[] routes)
	{
		// Same as the uint version, but each uid takes one byte.
		for (int i = 0; i < HyperspaceRoute.list.size; ++i)
		{
			HyperspaceRoute.list[i].isInUse = false;
		}

		for (int i = 0; i < routes.Length; )
		{
			StarSystem s1 = StarSystem.Find(routes[i++]);
			StarSystem s2 = StarSystem.Find(routes[i++]);

			if (s1 != null && s2 != null)
			{
				HyperspaceRoute.Create(s1, s2);
			}
			else
			{
				Debug.LogError("Hyperspace route was not found!");
			}
		}

		for (int i = HyperspaceRoute.list.size; i > 0; )
		{
			HyperspaceRoute route = HyperspaceRoute.list[--i];

			if (!route.isInUse)
			{
				GameObject.Destroy(route.gameObject);
			}
		}
	}
}
