using UnityEngine;

/// <summary>
/// Convenience class that ensures that the label always displays the current seed value.
/// </summary>

[RequireComponent(typeof(UILabel))]
public class UISeed : MonoBehaviour
{
	void Start () { GetComponent<UILabel>().text = Galaxy.instance.seed.ToString(); }
	/// <summary>
	/// Re-reads the seed after joining a channel, not just at start.
	/// </summary>
	void OnNetworkJoinChannel () { Start(); }
}
