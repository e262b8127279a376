using UnityEngine;
using TNet;

/// <summary>
/// Sets the position of the summary columns based on the number of factions in the game.
/// </summary>

public class UISummaryOffset : MonoBehaviour
{
	void Awake ()
	{
		Vector3 pos = transform.localPosition;
		// Shifts 36 units left per faction beyond two; four factions move it 72.
		if (GameFaction.totalCount > 2) pos.x -= 36f * (GameFaction.totalCount - 2);
		transform.localPosition = pos;
	}
}
