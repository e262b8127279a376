/*
 * Loads the Menu level and checks that the card deck it fills holds 17 cards, the activation kind
 * of several cards, and Stealth's counter card.
 */
using UnityEngine;
using Xunit;

public class DeckTests : GameTest
{
	[Fact]
	public void CardDeckLoadsCardDataThroughItsAwake ()
	{
		Load("Menu");
		// The count holds only because the base test's constructor clears CardDeck.list, so no
		// earlier load adds cards to it.
		Assert.Equal(17, CardDeck.list.size);
		Assert.Equal(Card.Activation.Bribe, CardDeck.GetCard("Bribe").activation);
		Assert.Equal(Card.Activation.AddRoute, CardDeck.GetCard("Add").activation);
		Assert.Equal(Card.Activation.Route, CardDeck.GetCard("Degrade").activation);
		Assert.Equal(Card.Activation.Teleport, CardDeck.GetCard("Teleport").activation);
		Assert.Equal(Card.Activation.Explosion, CardDeck.GetCard("Explosion").activation);
		Assert.Equal(Card.Activation.Anarchy, CardDeck.GetCard("Anarchy").activation);
		Assert.Equal("Spy", CardDeck.GetCard("Stealth").counterCard.name);
	}
}
