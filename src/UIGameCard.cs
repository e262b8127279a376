/*
 * Represents one entry in the battlefield card column: either the player's own usable card or a
 * visible card in play. It slides in from the right and only then enables its collider. The
 * player's own cards run a half-second sprite refresh loop, while the others poll until the list
 * flags them for removal and then slide out. Update counts the cooldown down only while the
 * faction has no active GameCard for this card. The static selected entry and MarkAsUsed let other
 * code read and consume the player's choice.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The UI game card - lists cards active on the battlefield for the local player, as well as the opponents' active cards.
/// </summary>

public class UIGameCard : MonoBehaviour
{
	[System.NonSerialized] public Card card;
	[System.NonSerialized] public UIGameCardList cardList;
	/// <summary>
	/// Set by UIGameCardList before Start runs, because Start reads it to pick a coroutine.
	/// </summary>
	[System.NonSerialized] public bool ownedByPlayer = false;

	public static UIGameCard selected;

	public UISprite iconFront;
	public UISprite iconBack;
	public UILabel title;
	public UILabel info;
	public UISprite background;
	public UISprite filledSprite;
	public UILabel playerName;
	public Animation anim;
	
	[System.NonSerialized] GameFaction mFaction;
	[System.NonSerialized] float mRechargeDuration;
	[System.NonSerialized] bool mDestroyWhenFinished = false;

	
	public static bool canActivateSelected { get { return selected != null && selected.canActivate; } }

	public static GameFaction selectedFaction { get { return (selected != null) ? selected.faction : null; } }

	public static Card.Activation selectedActivation
	{
		get { return (selected != null && selected.card != null) ? selected.card.activation : Card.Activation.None; }
	}

	/// <summary>
	/// Restarts the full cooldown on the selected card, collapses it and clears the selection; it
	/// does nothing when no card is selected.
	/// </summary>
	public static void MarkAsUsed ()
	{
		if (selected != null)
		{
			selected.mRechargeDuration = selected.card.cooldown;
			selected.Hide();
			selected.UpdateSprites();
			selected = null;
		}
	}

	public TNet.Player owner
	{
		set
		{
			if (playerName != null)
				playerName.text = (value != null && value != TNManager.player) ? value.name : string.Empty;
		}
	}

	public bool destroyWhenFinished
	{
		get	{ return mDestroyWhenFinished; }
		set	{ mDestroyWhenFinished = true; }
	}


	public GameFaction faction
	{
		// With no faction assigned, this reads as the player-controlled faction.
		get { return (mFaction == null) ? GameFaction.playerControlled : mFaction; }
		set { mFaction = value; }
	}

	public bool isActive
	{
		get
		{
			// True while any GameCard in the faction's list uses this card, and Update freezes the
			// cooldown during that time.
			if (card == null || faction == null) return false;

			for (int i = 0; i < faction.cards.size; ++i)
			{
				GameCard gc = faction.cards[i];
				if (gc.card == card && gc.faction == faction) return true;
			}
			return false;
		}
	}

	public bool canActivate
	{
		get
		{
			if (!ownedByPlayer) return false;
			if (card == null || faction == null) return false;
			if (faction != GameFaction.playerControlled) return false;

			// Ready only once the cooldown reaches exactly zero, which Update clamps to.
			return card.activation != Card.Activation.None && mRechargeDuration == 0f;
		}
	}
	
	void Start ()
	{
		if (card != null)
		{
			// A newly added card starts on its full cooldown and must recharge before it can be
			// used.
			mRechargeDuration = card.cooldown;
			title.text = Localization.Get(card.name);
			iconFront.spriteName = "Card Icon - " + card.name;
			iconBack.spriteName = iconFront.spriteName;
		}

		// The collider stays off during the 80-unit slide-in, so clicks cannot land mid-animation.
		collider.enabled = false;

		anim.transform.localPosition = new Vector3(80f, 0f, 0f);
		TweenPosition tp = TweenPosition.Begin(anim.gameObject, 0.15f, Vector3.zero);
		tp.method = UITweener.Method.EaseOut;
		EventDelegate.Add(tp.onFinished, EnableCollider, true);

		if (ownedByPlayer && faction == GameFaction.playerControlled)
		{
			StartCoroutine(UpdateTimer());
		}
		else
		{
			StartCoroutine(HideWhenFinished());
		}

		UpdateSprites();
	}

	void EnableCollider () { collider.enabled = true; }

	IEnumerator HideWhenFinished ()
	{
		// Waits 3 seconds, then checks the removal flag every 0.25 seconds.
		yield return new WaitForSeconds(3f);

		while (true)
		{
			if (mDestroyWhenFinished)
			{
				mDestroyWhenFinished = false;
				// Leaving the list first lets the other cards reposition while this one slides
				// out; TweenFinished destroys it afterwards.
				cardList.RemoveCard(this);
				collider.enabled = false;
				TweenPosition tp = TweenPosition.Begin(anim.gameObject, 0.5f, new Vector3(80f, anim.transform.localPosition.y, 0f));
				tp.method = UITweener.Method.EaseIn;
				tp.ignoreTimeScale = true;
				tp.steeperCurves = true;
				EventDelegate.Add(tp.onFinished, TweenFinished, true);
				yield break;
			}
			yield return new WaitForSeconds(0.25f);
		}
	}

	void Update ()
	{
		if (ownedByPlayer && GameManager.gameStarted && faction != null && !isActive)
		{
			mRechargeDuration -= Time.deltaTime;
			// Clamped so that the exact zero check in canActivate can succeed.
			if (mRechargeDuration < 0f) mRechargeDuration = 0f;
		}
	}

	IEnumerator UpdateTimer ()
	{
		while (true)
		{
			UpdateSprites();
			yield return new WaitForSeconds(0.5f);
		}
	}

	void UpdateSprites ()
	{
		// The fill shows the share of cooldown left; 6 seconds left of 20 gives 0.3.
		filledSprite.fillAmount = (ownedByPlayer && card != null && card.cooldown > 0f) ?
			Mathf.Clamp01(mRechargeDuration / card.cooldown) : 0f;

		Color color = (faction != null) ? faction.color : Color.white;
		// A card that cannot be activated shows its faction colour darkened 60% toward black.
		background.color = canActivate ? color : Color.Lerp(color, Color.black, 0.6f);
	}

	void TweenFinished ()
	{
		if (selected == this) selected = null;
		UIGameCardList.hasChanged = true;
		Destroy(gameObject);
	}

	void OnClick ()
	{
		// Clicking the selected card deselects it, and clicking another card first collapses the
		// previous one, so only one card is expanded at a time.
		if (selected == this)
		{
			Hide();
			selected = null;
		}
		else
		{
			if (selected != null) selected.Hide();
			selected = this;
			Show();
		}
	}

	void Show () { ActiveAnimation.Play(anim, AnimationOrTween.Direction.Forward); }
	void Hide () { ActiveAnimation.Play(anim, AnimationOrTween.Direction.Reverse); }
}
