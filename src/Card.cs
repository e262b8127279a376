using UnityEngine;

public class Card
{
	/// <summary>
	/// Card activation type.
	/// </summary>

	[System.Flags]
	public enum Activation
	{
		/// <summary>
		/// Powers of two so Friendly, Neutral and Enemy can combine; the route-style values are
		/// assigned alone by CardDeck.
		/// </summary>
		None		= 0,
		Friendly	= 1,
		Neutral		= 2,
		Enemy		= 4,
		Route		= 8,
		Teleport	= 16,
		AddRoute	= 32,
		Explosion	= 64,
		Bribe		= 128,
		Anarchy		= 256,
	}

	public string		name;
	public string		counter;
	public Activation	activation;
	public float		cooldown = 90.0f;
	public float		duration;
	public int			size = 1;
	public bool			hasBeenUnlocked;
	public bool			chosen;
	public int			level;

	Card mCounterCard;

	/// <summary>
	/// Whether the card can be played.
	/// </summary>

	public bool meetsRequirements
	{
		// Comparisons are strict: outside ranked mode a size 6 card is never allowed, and in
		// ranked mode a size 4 card needs at least 5 ability points.
		get
		{
			// The card must be unlocked
			if (!hasBeenUnlocked) return false;

			// Outside ranked mode, all cards smaller than 6 are allowed
			if (!PlayerProfile.ranked) return (size < 6);

			// In ranked mode, small cards are always allowed
			if (size < 3) return true;

			// Larger cards depend on the player's ability points
			return (size < PlayerProfile.abilityPoints);
		}
	}

	public int requirement
	{
		get
		{
			switch (size)
			{
				case 2: return 1;
				case 3: return 5;
				case 4: return 10;
				case 5: return 15;
				case 6: return 20;
			}
			return 25;
		}
	}

	public string info { get { return name + " Info"; } }

	public string description { get { return name + " Description"; } }

	/// <summary>
	/// Get a reference to the card stored by its name.
	/// </summary>

	public Card counterCard
	{
		get
		{
			// The lookup result is cached; a counter name not found in the deck is cleared so the
			// search isn't repeated.
			if (mCounterCard == null)
			{
				if (string.IsNullOrEmpty(counter)) return null;
				mCounterCard = CardDeck.GetCard(counter);
				if (mCounterCard == null) counter = null;
			}
			return mCounterCard;
		}
	}
}
