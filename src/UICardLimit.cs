using UnityEngine;

/// <summary>
/// Simple script that displays the number of cards with the total available AP.
/// </summary>

public class UICardLimit : MonoBehaviour
{
	public UILabel label;					// Label that will display the number of chosen cards
	public UIButton modifyButton;			// Button that's enabled when there are available points for leveling, disabled when there aren't
	public UIButton doneButton;				// Optional button that will be disabled when too many cards are selected
	public bool prefix;						// Whether the label will contain a prefix
	public bool changeColor = true;			// Whether the label's color will be changed

	/// <summary>
	/// -1 never matches a real cost, so the label is refreshed on the first update and after these
	/// resets.
	/// </summary>
	int mLast = -1;
	bool mWasRanked = true;
	Color mColor = Color.white;

	void Start ()
	{
		mColor = label.color;
		Update();
	}

	/// <summary>
	/// Invalidates the cache so the label redraws on enable or when extra points change.
	/// </summary>
	void OnEnable () { mLast = -1; }
	void OnExtraPointsChanged () { mLast = -1; }

	void Update ()
	{
		int cost = 0;

		// Cost is the sum of sizes of all chosen cards, recomputed each frame.
		for (int i = 0; i < CardDeck.list.size; ++i)
		{
			Card card = CardDeck.list[i];
			if (card.chosen) cost += card.size;
		}

		if (modifyButton != null)
			modifyButton.isEnabled = (PlayerProfile.abilityPoints > 0);

		// Label and button are only touched when the cost or ranked state changes.
		if (mLast != cost || mWasRanked != PlayerProfile.ranked)
		{
			mLast = cost;
			mWasRanked = PlayerProfile.ranked;
			bool acceptable = cost <= PlayerProfile.abilityPoints;

			if (label != null)
			{
				if (prefix)
				{
					label.text = Localization.Get("Abilities") + ": " + cost + "/" + PlayerProfile.abilityPoints;
				}
				else
				{
					label.text = cost + "/" + PlayerProfile.abilityPoints;
				}

				// Green means exactly all points are used, the original colour means points
				// remain, red means over the limit; e.g. 7/6 is red.
				if (changeColor) label.color = acceptable ?
						((cost == PlayerProfile.abilityPoints) ? Color.green : mColor) :
						Color.red;
			}
			// Confirmation is blocked while the chosen cards cost more than the points available.
			if (doneButton != null) doneButton.isEnabled = acceptable;
		}
	}
}
