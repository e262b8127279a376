/*
 * Represents one card tile on the deck selection screen. Start fills the labels from the card.
 * Refresh picks a background colour by priority (selected, then chosen, then locked, otherwise
 * inactive) and fades the checkmark in or out. A first click selects the tile and shows its
 * description, and a second click toggles whether the card is chosen, subject to ability points
 * and access level. Every click that gets past the checks broadcasts OnCardSelection so all tiles
 * refresh.
 */
using UnityEngine;

/// <summary>
/// Part of the UI system written for inventory scene - selects cards for battlefield.
/// </summary>

public class UICardSelection : MonoBehaviour
{
	const float fadeTime = 0.15f;

	public static UICardSelection selection;

	public Card card;
	public UISprite icon;
	public UISprite background;
	public UISprite action;
	public UILabel nameLabel;
	public UILabel infoLabel;
	public UILabel sizeLabel;
	public Color lockedColor = Color.grey;
	public Color inactiveColor = Color.white;
	public Color selectedColor = Color.white;
	public Color activeColor = Color.green;

	void Start()
	{
		if (card != null)
		{
			nameLabel.text = Localization.Get(card.name);
			infoLabel.text = Localization.Get(card.info);
			sizeLabel.text = card.size.ToString();
			icon.spriteName = "Card Icon - " + card.name;
			action.enabled = false;
			Refresh(selection == this, true);
		}
		else
		{
			// A tile with no card assigned is deactivated and never shown.
			NGUITools.SetActive(gameObject, false);
		}
	}

	void OnEnable () { if (card != null) Refresh(selection == this, true); }
	/// <summary>
	/// Uses a non-instant refresh so colour changes fade over fadeTime.
	/// </summary>
	void OnExtraPointsChanged () { Refresh(selection == this, false); }
	void OnCardSelection (bool cardsChanged) { OnExtraPointsChanged(); }

	public void Refresh (bool selected, bool instant)
	{
		if (selected)
		{
			if (instant)
			{
				background.color = selectedColor;
			}
			else
			{
				TweenColor.Begin(background.gameObject, fadeTime, selectedColor);
			}
		}
		else if (card.chosen)
		{
			if (instant)
			{
				background.color = activeColor;
			}
			else
			{
				TweenColor.Begin(background.gameObject, fadeTime, activeColor);
			}
		}
		else if (!card.meetsRequirements || card.size > PlayerProfile.abilityPoints - CardDeck.inventorySize)
		{
			if (instant)
			{
				background.color = lockedColor;
			}
			else
			{
				TweenColor.Begin(background.gameObject, fadeTime, lockedColor);
			}
		}
		else
		{
			if (instant)
			{
				background.color = inactiveColor;
			}
			else
			{
				TweenColor.Begin(background.gameObject, fadeTime, inactiveColor);
			}
		}

		// Show or hide the checkmark under the card
		if (instant)
		{
			action.enabled = card.chosen;
			action.alpha = card.chosen ? 1f : 0f;
		}
		else
		{
			// Enabled before the fade so a new checkmark can fade in; when the card is unchosen,
			// the checkmark only fades to zero alpha.
			if (card.chosen) action.enabled = true;
			TweenAlpha.Begin(action.gameObject, fadeTime, card.chosen ? 1f : 0f);
		}
	}

	void OnClick ()
	{
		bool hasChanged = false;

		// The first click on a tile only selects it, and choosing or unchoosing takes a second
		// click on the same tile.
		if (selection == this)
		{
			if (card.chosen == false)
			{
				if (card.meetsRequirements && card.size <= PlayerProfile.abilityPoints - CardDeck.inventorySize)
				{
					// Cards larger than 3 need access level 2 or higher; otherwise the upgrade
					// window opens and neither the choice nor the selection changes.
					if (card.size > 3 && PlayerProfile.accessLevel < 2)
					{
						UIUpgradeWindow.Show();
						return;
					}
					card.chosen = true;
					hasChanged = true;
				}
				else
				{
					// A locked card cannot be chosen, and the click ends before the info panel or
					// the selection changes.
					return;
				}
			}
			else
			{
				card.chosen = false;
				hasChanged = true;
			}
		}

		animation.Play();

		string desc = Localization.Get(card.description);

		// Appends duration and cooldown as rounded whole seconds in colour markup, and omits any
		// value that is zero.
		if (card.duration > 0f && card.cooldown > 0f)
		{
			desc += string.Format("\n\n[888888][77a0cc]{0}[-] {1}\n[77a0cc]{2}[-] {3}[-]",
				Mathf.RoundToInt(card.duration), Localization.Get("second duration"),
				Mathf.RoundToInt(card.cooldown), Localization.Get("second cooldown"));
		}
		else if (card.duration > 0f)
		{
			desc += string.Format("\n\n[77a0cc]{0}[-] [888888]{1}[-]",
				Mathf.RoundToInt(card.duration), Localization.Get("second duration"));
		}
		else if (card.cooldown > 0f)
		{
			desc += string.Format("\n\n[77a0cc]{0}[-] [888888]{1}[-]",
				Mathf.RoundToInt(card.cooldown), Localization.Get("second cooldown"));
		}

		if (card.size > 3 && PlayerProfile.accessLevel < 2)
		{
			desc += "\n\n" + Localization.Get("Requires Upgrade");
		}
		else if (!card.meetsRequirements)
		{
			desc += "\n\n" + string.Format(Localization.Get("Deck Card Locked"));
		}

		UIInfo.Show(Localization.Get(card.name), desc);
		selection = this;

		// Every tile receives this and refreshes its colours, and the flag says whether the chosen
		// set changed.
		UIRoot.Broadcast("OnCardSelection", hasChanged);
	}
}
