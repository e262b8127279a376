using UnityEngine;

/// <summary>
/// Allows the star system to automatically create and destroy its own HUD.
/// </summary>

public class StarHUD : MonoBehaviour
{
	GameObject mGo;

	void Start ()
	{
		// If the HUD root or prefabs are missing at Start, this star never gets a HUD.
		if (HUDRoot.root != null && GamePrefabs.instance != null)
		{
			var star = NGUITools.FindInParents<StarSystem>(gameObject);

			mGo = NGUITools.AddChild(HUDRoot.root, GamePrefabs.instance.starHUD);
			mGo.AddComponent<UIFollowTarget>().target = transform;
			mGo.GetComponent<UIStarHUD>().star = star;
		}
	}

	/// <summary>
	/// The HUD is parented under the HUD root rather than this object, so it must be destroyed
	/// explicitly.
	/// </summary>
	void OnDestroy ()
	{
		if (mGo != null)
		{
			Destroy(mGo);
			mGo = null;
		}
	}
}
