using UnityEngine;

/// <summary>
/// Hyperspace route connects two star systems.
/// </summary>

public class HyperspaceRoute : MonoBehaviour
{
	static public TNet.List<HyperspaceRoute> list = new TNet.List<HyperspaceRoute>();

	public StarSystem s1;
	public StarSystem s2;

	bool mRegistered = false;

	/// <summary>
	/// For pathing ease, it's nice to be able to get a remote system based on the current one.
	/// </summary>

	public StarSystem GetRemoteSystem (StarSystem current) { return (s1 == current) ? s2 : ((s2 == current) ? s1 : null); }

	/// <summary>
	/// Width hint for HyperspaceVisualizer: 1 doubles the line, −1 halves it.
	/// </summary>
	[System.NonSerialized] public int size = 0;

	/// <summary>
	/// Routes are created in a temporary state -- all routes that are not permanent are to be removed.
	/// </summary>

	public bool isInUse = true;

	/// <summary>
	/// Register this object.
	/// </summary>

	void Awake ()
	{
		// Only routes in play mode are registered, so instances in the editor stay out of the
		// static list.
		if (Application.isPlaying) list.Add(this);
	}

	/// <summary>
	/// Reposition the route at the middle of both systems.
	/// </summary>

	void Start()
	{
		Reposition();

		// Routes placed in a scene register with their systems here. Routes from Create are
		// already registered, and mRegistered stops them being added twice.
		if (!mRegistered && Application.isPlaying)
		{
			if (s1 != null && s2 != null)
			{
				mRegistered = true;
				s1.routes.Add(this);
				s2.routes.Add(this);
				s1.RoutesHaveChanged();
				s2.RoutesHaveChanged();
			}
		}
	}

	/// <summary>
	/// This function adjusts the position of the route to fall between the systems.
	/// </summary>

	public void Reposition ()
	{
		if (s1 != null && s2 != null)
		{
			transform.position = Vector3.Lerp(s1.position, s2.position, 0.5f);
		}
	}

	/// <summary>
	/// Remove this route from the list when the route is destroyed.
	///</summary>

	void OnDestroy ()
	{
		if (Application.isPlaying)
		{
	        RemoveFromList();
		}
	}

	/// <summary>
    /// Remove this route from the list.
    /// </summary>
    
    void RemoveFromList ()
    {
		list.Remove(this);

		if (s1 != null)
		{
			s1.routes.Remove(this);
			
			// This ensures that if the player has set a marker, the marker is removed properly on the other side
			s1.RoutesHaveChanged();
			
			// A faction whose chosen route was this one loses that choice, so no arrow is left
			// aimed along a removed link.
			if (s1.owner != null && s1.owner.route == this)
			{
				s1.owner.route = null;
				s1.SetArrowTarget(null);
			}
			// Clearing the endpoints makes a second call, such as the later OnDestroy after
			// Remove, leave the systems alone.
			s1 = null;
		}

		if (s2 != null)
		{
			s2.routes.Remove(this);

			// This ensures that if the player has set a marker, the marker is removed properly on the other side
			s2.RoutesHaveChanged();
			
			if (s2.owner != null && s2.owner.route == this)
			{
				s2.owner.route = null;
				s2.SetArrowTarget(null);
			}
			s2 = null;
		}
	}

	/// <summary>
	/// Route names are made up of two id's, with smaller ID's first.
	/// </summary>

	static public string GetName (uint uid1, uint uid2)
	{
		if (uid1 > uid2)
		{
			uint uid = uid2;
			uid2 = uid1;
			uid1 = uid;
		}
		// The order is fixed, so (7, 3) and (3, 7) both give "Route 3 7".
		return "Route " + uid1 + " " + uid2;
	}

	/// <summary>
	/// Name based on both systems.
	/// </summary>

	static public string GetName (StarSystem s1, StarSystem s2) { return GetName(s1.tno.uid, s2.tno.uid); }

	/// <summary>
	/// Find an existing route, if possible.
	/// </summary>

	static public HyperspaceRoute Get (StarSystem s1, StarSystem s2)
	{
		for (int i = 0; i < list.size; ++i)
		{
			HyperspaceRoute route = list[i];
			
			if ((route.s1 == s1 && route.s2 == s2) ||
				(route.s1 == s2 && route.s2 == s1)) return route;
		}
		return null;
	}

	/// <summary>
	/// Create a new route between the two systems.
	/// </summary>

	static public HyperspaceRoute Create (StarSystem s1, StarSystem s2)
	{
		HyperspaceRoute route = Get(s1, s2);

		if (route == null)
		{
			GameObject go = (Galaxy.instance != null) ? NGUITools.AddChild(Galaxy.instance.routeRoot) : new GameObject();
			go.name = GetName(s1, s2);

			route = go.AddComponent<HyperspaceRoute>();
			route.s1 = s1;
			route.s2 = s2;

			// Set before Start runs, so Start does not add the route to the systems a second time.
			// AddComponent has already put it in the list from Awake.
			route.mRegistered = true;

			s1.routes.Add(route);
			s2.routes.Add(route);
			s1.RoutesHaveChanged();
			s2.RoutesHaveChanged();
		}

		// Route will remain permanent as long as at least one player maintains contact with it
		route.isInUse = true;

		return route;
	}

	/// <summary>
	/// Remove the route between the two systems.
	/// </summary>

	static public void Remove (StarSystem s1, StarSystem s2)
	{
		HyperspaceRoute route = Get(s1, s2);
		if (route != null) Remove(route);
	}

	/// <summary>
	/// Remove the route.
	/// </summary>

	static public void Remove (HyperspaceRoute route)
	{
		// Unregisters right away because the Destroy happens later. Without this, RemoveAll would
		// keep finding the same last entry.
		route.RemoveFromList();
		GameObject.Destroy(route.gameObject);
	}

	/// <summary>
	/// Remove all routes.
	/// </summary>

	static public void RemoveAll ()
	{
		while (list.size != 0)
		{
			int index = list.size - 1;
			HyperspaceRoute route = list[index];
			Remove(route);
		}
	}
    
    /// <summary>
    /// Segment test in the XZ plane, so height is ignored. mu1/mu2 and s/t are positions along each
    /// segment, and both must lie in 0–1. The sign checks stand in for the division.
    /// </summary>
    static bool DoLinesIntersect (Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
    {
        float d1x = p2.x - p1.x;
        float d1z = p2.z - p1.z;
        float d2x = p3.x - p4.x;
        float d2z = p3.z - p4.z;
        float d3x = p1.x - p3.x;
        float d3z = p1.z - p3.z;
        float mu1 = d2z * d3x - d2x * d3z;
        float mu2 = d1z * d2x - d1x * d2z;
        float s = d1x * d3z - d1z * d3x;
        float t = d1z * d2x - d1x * d2z;

		// Parallel or degenerate segments never count as intersecting.
		if (mu2 == 0f || t == 0) return false;

		if (mu2 > 0f)
		{
			if (mu1 < 0f || mu1 > mu2) return false;
		}
		else if (mu1 > 0f || mu1 < mu2) return false;

		if (t > 0f)
		{
			if (s < 0f || s > t) return false;
		}
		else if (s > 0f || s < t) return false;

        return true;
    }

	/// <summary>
	/// Ensure that we don't have too close angles with other systems. Angles between less than 25 degrees are disallowed.
	/// </summary>

	static bool AngleCheck (StarSystem origin, Vector3 remotePos)
	{
		Vector3 originPos = origin.position;
		Vector3 normalizedDirection = (remotePos - originPos).normalized;
		
		for (int i = 0; i < origin.routes.size; ++i)
		{
			StarSystem remote = origin.routes[i].GetRemoteSystem(origin);

			Vector3 targetNormalDirection = (remote.position - originPos).normalized;

			if (Vector3.Angle(normalizedDirection, targetNormalDirection) < 25f)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Some restrictions are placed on whether a new route can be created.
	/// </summary>

	static public bool CanCreate (StarSystem s1, StarSystem s2, float galaxyScale)
	{
		if (s1 == null || s2 == null) return false;
		if (Get(s1, s2) != null) return false;

		// No routes should be longer than this
		if (Vector3.Distance(s1.position, s2.position) > 10f * galaxyScale) return false;

		// The segment is trimmed to 1%–99%, so routes that only share an endpoint with it do not
		// count as crossing.
		Vector3 from = Vector3.Lerp(s1.position, s2.position, 0.01f);
		Vector3 to = Vector3.Lerp(s1.position, s2.position, 0.99f);

		// No route must intersect another route
		for (int i = 0; i < list.size; ++i)
		{
			HyperspaceRoute r = list[i];
			if (DoLinesIntersect(from, to, r.s1.position, r.s2.position)) return false;

			if (AngleCheck(s1, s2.position)) return false;
			if (AngleCheck(s2, s1.position)) return false;
		}
		return true;
	}
}
