using UnityEngine;

/// <summary>
/// Simple script that adds buttons to the specified grid automatically.
/// </summary>

[RequireComponent(typeof(UIGrid))]
public class UICardDeck : MonoBehaviour
{
	public GameObject cardPrefab;
	public int startingOffset;		// Starting offset in the first grid. Used to split player's inventory into multiple grids.
	public int maxCount = 6;

	UIGrid mGrid;

	void Start ()
	{
		mGrid = GetComponent<UIGrid>();

		// Stops at maxCount or at the end of the deck; with offset 6 and max 6, the second grid
		// shows deck cards 6 to 11.
		for (int i = 0; i < maxCount && (i + startingOffset) < CardDeck.list.size; ++i)
		{
			Card card = CardDeck.list[startingOffset + i];
			GameObject go = NGUITools.AddChild(gameObject, cardPrefab);
			go.GetComponent<UICardSelection>().card = card;
			// Any card shown in a grid counts as unlocked.
			card.hasBeenUnlocked = true;
		}
		// Children are laid out once after all have been added.
		mGrid.Reposition();
	}
}
