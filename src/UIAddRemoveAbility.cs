/*
 * Toggles whether the selected card is in the deck and keeps the button's label and enabled state
 * in step with it. Clicks flip card.chosen and broadcast OnCardSelection, which returns here to
 * relabel the button and play animations after 0.1 seconds.
 */
using UnityEngine;

/// <summary>
/// Attached to the ingame button that lets you add or remove abilities from the deck.
/// </summary>

[RequireComponent(typeof(UIButton))]
public class UIAddRemoveAbility : MonoBehaviour
{
	public UILabel label;
	public Animation anim;

	UIButton mButton;
	
	void Awake () { mButton = GetComponent<UIButton>(); }
	void Start () { UpdateButton(); }

	void OnClick ()
	{
		if (UICardSelection.selection != null)
		{
			// An unchosen card above size 3 opens the upgrade window instead when accessLevel is
			// below 2.
			if (!UICardSelection.selection.card.chosen && UICardSelection.selection.card.size > 3 && PlayerProfile.accessLevel < 2)
			{
				UIUpgradeWindow.Show();
				return;
			}

			UICardSelection.selection.card.chosen = !UICardSelection.selection.card.chosen;
			UICardSelection.selection.Refresh(true, false);
			StartCoroutine(DelayedPlay(anim));
		}
		UIRoot.Broadcast("OnCardSelection", false);
	}

	void OnCardSelection (bool cardsChanged)
	{
		UpdateButton();
		if (mButton.isEnabled) StartCoroutine(DelayedPlay(animation));
		if (cardsChanged) StartCoroutine(DelayedPlay(anim));
	}
	
	void UpdateButton ()
	{
		if (UICardSelection.selection != null)
		{
			Card c = UICardSelection.selection.card;

			if (c.chosen)
			{
				label.text = Localization.Get("Remove Ability");
				mButton.isEnabled = true;
			}
			else if (c.meetsRequirements == true && c.size <= PlayerProfile.abilityPoints - CardDeck.inventorySize)
			{
				// The card is choosable only if it fits the points left. With 5 points and 3 in
				// inventory, size 2 fits and size 3 doesn't.
				label.text = Localization.Get("Choose Ability");
				mButton.isEnabled = true;
			}
			else
			{
				label.text = Localization.Get("Locked");
				mButton.isEnabled = false;
			}
		}
		else mButton.isEnabled = false;
	}

	System.Collections.IEnumerator DelayedPlay (Animation a)
	{
		yield return new WaitForSeconds(0.1f);
		if (a != null) a.Play();
	}
}
