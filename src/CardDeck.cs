/*
 * Builds the shared card list from a text asset of key=value lines, where each Script line starts
 * a new card and the keys after it fill that card in. The first instance to wake becomes the
 * persistent instance and parses the data, and any later instance destroys itself. GetCard looks
 * cards up through that instance, while inventorySize and isValid compare the total size of chosen
 * cards with the player's ability points.
 */
using UnityEngine;
using TNet;

/// <summary>
/// The centralized source for all card requirements should go here.
/// </summary>

public class CardDeck : MonoBehaviour
{
	static CardDeck mInst;

	public TextAsset dataSource;

	/// <summary>
	/// This list is static, and LoadFromData appends to it without clearing it first.
	/// </summary>
	public static List<Card> list = new List<Card>();

	/// <summary>
	/// Sums the size of each chosen card: chosen sizes 2 and 3 give 5.
	/// </summary>
	public static int inventorySize
	{
		get
		{
			int size = 0;

			for (int i = 0; i < list.size; ++i)
			{
				Card ab = list[i];
				if (ab.chosen) size += ab.size;
			}
			return size;
		}
	}

	public static bool isValid
	{
		get
		{
			return inventorySize <= PlayerProfile.abilityPoints;
		}
	}

	/// <summary>
	/// Card deck search function based on the card's script name.
	/// </summary>

	public static Card GetCard (string cardName)
	{
		// Before any instance has woken this returns null, and Card.counterCard then clears its
		// counter name.
		if (mInst == null) return null;
		return mInst.FindByName(cardName); 
	}

	void Awake ()
	{
		if (mInst == null)
		{
			mInst = this;
			DontDestroyOnLoad(gameObject);
			LoadFromData();
		}
		else Destroy(gameObject);
	}

	void OnDestroy () { if (mInst == this) mInst = null; }

	void LoadFromData ()
	{
		// Blank lines are dropped, and the trim below also strips stray carriage returns.
		string[] lines = dataSource.text.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

		Card newCard = null;

		for (int i = 0; i < lines.Length; ++i)
		{
			string line = lines[i].Trim();

			if (line.StartsWith("//"))
			{
				continue;
			}

			string[] pair = line.Split('=');
			// Lines without '=' are skipped, and any text after a second '=' is ignored.
			if (pair.Length == 1) continue;

			string type = pair[0].Trim();
			string val = pair[1].Trim();

			if (type == "Script")
			{
				// Reaching a new Script line commits the previous card; the last card is committed
				// after the loop.
				if (newCard != null)
				{
					list.Add(newCard);
				}
				newCard = new Card();
				newCard.name = val;
			}
			else if (newCard != null)
			{
				// Keys that appear before the first Script line are dropped, and unknown keys are
				// ignored.
				if (type == "Counter")
				{
					newCard.counter = val;
				}
				else if (type == "Target")
				{
					// Friendly, Enemy and Neutral combine as flags, so "Friendly Enemy" gives
					// both; an exact special value replaces them with a single flag.
					newCard.activation = Card.Activation.None;

					if (val.Contains("Friendly")) newCard.activation |= Card.Activation.Friendly;
					if (val.Contains("Enemy")) newCard.activation |= Card.Activation.Enemy;
					if (val.Contains("Neutral")) newCard.activation |= Card.Activation.Neutral;

					if (val == "Route")	newCard.activation = Card.Activation.Route;
					else if (val == "Teleport") newCard.activation = Card.Activation.Teleport;
					else if (val == "Add") newCard.activation = Card.Activation.AddRoute;
					else if (val == "Explosion") newCard.activation = Card.Activation.Explosion;
					else if (val == "Bribe") newCard.activation = Card.Activation.Bribe;
					else if (val == "Anarchy") newCard.activation = Card.Activation.Anarchy;
				}
				else if (type == "Cooldown")
				{
					// On a failed parse TryParse writes zero, which overwrites the default of 90.
					float.TryParse(val, out newCard.cooldown);
				}
				else if (type == "Duration")
				{
					float.TryParse(val, out newCard.duration);
				}
				else if (type == "Level")
				{
					int.TryParse(val, out newCard.level);
				}
				else if (type == "Size")
				{
					int.TryParse(val, out newCard.size);
				}
			}
		}

		if (newCard != null)
		{
			list.Add(newCard);
		}
	}

	/// <summary>
	/// Find the Card with the specified name.
	/// </summary>

	Card FindByName (string scriptName)
	{
		// The first card with a matching name wins, so a duplicate Script name hides the later
		// cards.
		for (int i = 0; i < list.size; ++i)
		{
			if (list[i].name == scriptName)
				return list[i];
		}
		return null;
	}
}
