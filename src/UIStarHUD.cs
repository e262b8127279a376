using UnityEngine;
using TNet;

/// <summary>
/// Simple star's Heads-Up Display.
/// </summary>

public class UIStarHUD : MonoBehaviour
{
	public UILabel label;
	public UISprite background;
	public StarSystem star;
	public UILabel playerName;

	/// <summary>
	/// Once a fleet is shown it stays listed until its size reaches zero, so it keeps showing even
	/// after dropping below 5 ships.
	/// </summary>
	List<StarSystem.Fleet> mFleets = new List<StarSystem.Fleet>();

	float mAlpha = 0f;
	float mBgAlpha;
	float mNextUpdate = 0f;
	bool mIsVisible = false;

	/// <summary>
	/// Initialization.
	/// </summary>

	void Start ()
	{
		mBgAlpha = background.alpha;
		background.enabled = false;
		label.enabled = false;
	}

	/// <summary>
	/// Determine whether this fleet should be displayed.
	/// </summary>

	bool UpdateFleet (StarSystem.Fleet fleet)
	{
		// If this fleet was already in the list, let it go through
		for (int i = 0; i < mFleets.size; ++i)
		{
			if (fleet == mFleets[i]) return true;
		}

		// If this fleet is large enough, show it
		if (fleet.size > 4 || (star.owner == fleet && star.lastPlayer != null && star.lastInteraction + 3f > Time.time))
		{
			// A fleet is admitted at 5 or more ships, or when it is the star's owner within 3
			// seconds of a player interaction.
			mFleets.Add(fleet);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Update the number of ships of each color in range and adjust the background's size.
	/// </summary>

	void UpdateHUD ()
	{
		string txt = null;

		for (int i = 0; i < star.fleets.size; ++i)
		{
			StarSystem.Fleet fleet = star.fleets[i];

			if (UpdateFleet(fleet))
			{
				// Each count is preceded by its faction colour as an NGUI colour tag; entries are
				// separated by two spaces.
				if (txt == null) txt = "[" + NGUIText.EncodeColor(fleet.faction.color) + "]" + fleet.size;
				else txt += "  [" + NGUIText.EncodeColor(fleet.faction.color) + "]" + fleet.size;
			}
		}

		// Remove empty fleets
		for (int i = mFleets.size; i > 0; )
		{
			// Walks backwards so RemoveAt doesn't shift unvisited entries. A fleet that just hit
			// zero was already printed as "0" on this pass.
			StarSystem.Fleet f = mFleets[--i];
			if (f.size == 0) mFleets.RemoveAt(i);
		}

		// txt stays null when no fleet qualified, which makes the HUD fade out.
		mIsVisible = !string.IsNullOrEmpty(txt);

		// Resize only when the text or the player name changed.
		if (label.text != txt || (star.lastPlayer != null && star.lastPlayer.name != playerName.text))
		{
			label.text = txt;
			if (star.lastPlayer != null) playerName.text = star.lastPlayer.name;
			Envelop();
		}
	}

	/// <summary>
	/// Adjust the background based on text's size.
	/// </summary>

	void Envelop ()
	{
		Vector2 size = label.printedSize;

		if (star.lastPlayer != null)
		{
			playerName.text = star.lastPlayer.name;
			size.x = Mathf.Max(size.x, playerName.printedSize.x);
			// The player name sits on its own line, so its height adds to the box.
			size.y += playerName.height;
		}

		// Adjust the background's size so that it fits the text
		background.width = Mathf.RoundToInt(size.x + 16f);
		background.height = Mathf.RoundToInt(size.y + 16f);
	}

	/// <summary>
	/// Fade in / out using real delta.
	/// </summary>

	void Update ()
	{
		// While the HUD is off, mIsVisible keeps its last value.
		if (GameManager.showHUD)
		{
			float time = Time.time;

			if (mNextUpdate < time)
			{
				mNextUpdate = time + 0.25f;
				// Update the HUD only on occasion, as otherwise this becomes quite expensive
				UpdateHUD();
			}
		}

		// At 6 per second of real time, a full fade takes about 0.17 s.
		mAlpha = Mathf.Clamp01(GameManager.showHUD && mIsVisible ?
			mAlpha + GameTime.realDelta * 6f :
			mAlpha - GameTime.realDelta * 6f);

		// Without a star, alpha is 0 and everything stays hidden.
		float alpha = (star != null ? mAlpha * star.playerShipAlpha : 0f);

		if (alpha > 0.01f)
		{
			bool envelop = false;
			label.alpha = alpha;
			background.alpha = alpha * mBgAlpha;
			// Re-fit the background whenever the label or the name is newly enabled.
			if (!label.enabled) envelop = true;
			label.enabled = true;
			if (!playerName.enabled && star.lastPlayer != null) envelop = true;
			playerName.enabled = (star.lastPlayer != null);
			background.enabled = true;
			if (envelop) Envelop();
		}
		else
		{
			label.enabled = false;
			playerName.enabled = false;
			background.enabled = false;
		}
	}
}
