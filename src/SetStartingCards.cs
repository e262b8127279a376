using UnityEngine;

/// <summary>
/// Set the single player's starting cards.
/// </summary>

public class SetStartingCards : MonoBehaviour
{
	public string[] cards;
	public GameManager.GameType gameType = GameManager.GameType.SinglePlayer;

	void Start ()
	{
		// Sets the game type before any later scene code reads it.
		GameManager.gameType = gameType;

		// Every name must exist in the deck; the returned card is used without a null check.
		for (int i = 0; i < cards.Length; ++i)
		{
			Card c = CardDeck.GetCard(cards[i]);
			c.chosen = true;
		}
	}
}
