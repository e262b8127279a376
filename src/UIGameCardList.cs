/*
 * Keeps a vertical column of UIGameCard entries that matches the player's chosen cards plus every
 * visible card in play. Setting the static hasChanged flag makes the next Update rebuild the
 * column. All entries are marked invalid, each card still present marks its entry valid again, and
 * the rest are told to slide out before the column is respaced. In hotseat games the list destroys
 * itself.
 */
using UnityEngine;
using TNet;

/// <summary>
/// List containing cards the player has the disposal over, as well as cards the enemy has in play.
/// </summary>

public class UIGameCardList : MonoBehaviour
{
	/// <summary>
	/// Static, so any code can request a rebuild, and the first list to update clears the flag.
	/// </summary>
	public static bool hasChanged = false;

	public GameObject cardPrefab;
	public float cardHeight = 60f;

	class Entry
	{
		public UIGameCard ui;
		public bool ownedByPlayer;
		public bool isValid = true;
	}

	TNet.List<Entry> mList = new TNet.List<Entry>();

	public void RemoveCard (UIGameCard card)
	{
		for (int i = 0; i < mList.size; ++i)
		{
			if (mList[i].ui == card)
			{
				mList.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Finds or creates the entry for a card, faction and ownership. The second match returns an
	/// entry whose faction reads null, which only happens while there is no player-controlled
	/// faction.
	/// </summary>
	Entry GetEntry (Card card, GameFaction fac, bool ownedByPlayer)
	{
		for (int i = 0; i < mList.size; ++i)
		{
			Entry e = mList[i];
			if (e.ui.card != card) continue;

			if (e.ui.faction == fac && e.ui.ownedByPlayer == ownedByPlayer)
				return e;

			if (e.ui.faction == null && GameFaction.playerControlled == null)
				return e;
		}

		Entry en = new Entry();
		en.ui = NGUITools.AddChild(gameObject, cardPrefab).GetComponent<UIGameCard>();
		en.ui.cardList = this;
		en.ui.card = card;
		en.ui.faction = fac;
		en.ui.ownedByPlayer = ownedByPlayer;
		mList.Add(en);
		return en;
	}

	void Start ()
	{
		UIGameCard.selected = null;

		if (GameManager.gameType == GameManager.GameType.Hotseat)
		{
			Destroy(gameObject);
			return;
		}

		RebuildList();
		RepositionCards(true);
	}

	void Update ()
	{
		if (hasChanged)
		{
			hasChanged = false;
			RebuildList();
			RepositionCards(false);
		}
	}

	void RebuildList ()
	{
		for (int i = 0; i < mList.size; ++i) mList[i].isValid = false;

		for (int i = 0; i < CardDeck.list.size; ++i)
		{
			Card c = CardDeck.list[i];
			if (c.chosen)
			{
				Entry e = GetEntry(c, GameFaction.playerControlled, true);
				e.isValid = true;
			}
		}

		for (int i = 0; i < GameFaction.list.size; ++i)
		{
			GameFaction fac = GameFaction.list[i];

			for (int b = 0; b < fac.cards.size; ++b)
			{
				GameCard gc = fac.cards[b];

				if (gc.isVisible)
				{
					// Ownership comes from comparing the card's player ID with the local one, and
					// a pid of 0 shows no owner name.
					Entry e = GetEntry(gc.card, fac, gc.pid == TNManager.playerID);
					if (e.ui != null) e.ui.owner = (gc.pid == 0) ? null : TNManager.GetPlayer(gc.pid);
					e.isValid = true;
				}
			}
		}

		for (int i = 0; i < mList.size; ++i)
		{
			Entry e = mList[i];
			// Invalid entries stay in mList until their HideWhenFinished loop calls RemoveCard.
			if (!e.isValid) e.ui.destroyWhenFinished = true;
		}
	}

	public void RepositionCards (bool instant)
	{
		if (mList.size == 0) return;

		// Centres the column on zero; 3 cards at height 60 sit at y = -60, 0 and 60.
		float y = 0.5f * (-mList.size * cardHeight + cardHeight);

		for (int i = 0; i < mList.size; ++i)
		{
			Entry e = mList[i];
			Vector3 pos = new Vector3(0f, y, 0f);
			y += cardHeight;

			if (instant)
			{
				e.ui.transform.localPosition = pos;
			}
			else
			{
				// Springs each card to its new slot in real time rather than snapping it.
				SpringPosition.Begin(e.ui.gameObject, pos, 8f).ignoreTimeScale = true;
			}
		}
	}
}
