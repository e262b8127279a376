using UnityEngine;

/// <summary>
/// Keeps a static reference to the HUD's root game object.
/// </summary>

public class HUDRoot : MonoBehaviour
{
	/// <summary>
	/// Set by the last HUDRoot to wake, so there should be only one per scene.
	/// </summary>
	static public GameObject root;

	/// <summary>
	/// Register this object.
	/// </summary>

	void Awake () { root = gameObject; }
}
