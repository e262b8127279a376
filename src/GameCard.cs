/*
 * Base for timed card effects. Setting faction keeps that faction's card list in sync and flags
 * the card UI for a rebuild. Once the game starts, Update counts duration down, then calls
 * Deactivate and removes the component.
 */
using UnityEngine;

/// <summary>
/// Game card.
/// </summary>

public abstract class GameCard : MonoBehaviour
{
	public Card card;
	public float duration;
	public StarSystem source;
	public StarSystem target;
	public int pid;					// Player ID of the player whose card this is
	public bool isVisible;

	GameFaction mFaction;

	public GameFaction faction
	{
		get
		{
			return mFaction;
		}
		set
		{
			if (mFaction != value)
			{
				if (mFaction != null) mFaction.cards.Remove(this);
				mFaction = value;
				if (mFaction != null) mFaction.cards.Add(this);
				UIGameCardList.hasChanged = true;
			}
		}
	}

	void OnDestroy ()
	{
		// Going through the property removes the card from its faction's list before destruction.
		faction = null;
	}

	void Update ()
	{
		if (GameManager.gameStarted)
		{
			duration -= Time.deltaTime;

			if (duration < 0f)
			{
				Deactivate();
				// Destroy(this) removes only this component, not its GameObject.
				Destroy(this);
			}
		}
	}

	public virtual void Activate() { if (isVisible) target.Mark(StarSystem.MarkType.Ability, faction.color); }
	protected virtual void Deactivate() { }
}
