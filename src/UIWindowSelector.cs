using UnityEngine;

/// <summary>
/// Makes the scene's windows known to scripts that need to open them.
/// </summary>

public class UIWindowSelector : MonoBehaviour
{
	/// <summary>
	/// Window where the abilities (cards) are chosen.
	/// </summary>

	static public UIPanel abilityWindow;

	public UIPanel abilities;

	void Awake () { abilityWindow = abilities; }
	void OnDestroy () { if (abilityWindow == abilities) abilityWindow = null; }
}
