using UnityEngine;
using TNet;

/// <summary>
/// List of the factions in play, with their players and the number of stars each owns.
/// Rebuilt whenever one of the flags is set.
/// </summary>

public class UIPlayerList : MonoBehaviour
{
	/// <summary>
	/// Set when a faction's players or defeat change.
	/// </summary>

	static public bool shouldBeRebuilt = true;

	/// <summary>
	/// Set when a star changes owner.
	/// </summary>

	static public bool hasChanged = false;

	public UILabel label;

	void Update ()
	{
		if (shouldBeRebuilt || hasChanged)
		{
			shouldBeRebuilt = false;
			hasChanged = false;
			Rebuild();
		}
	}

	void Rebuild ()
	{
		string text = "";

		for (int i = 0; i < GameFaction.list.size; ++i)
		{
			GameFaction fac = GameFaction.list[i];
			int stars = 0;

			for (int b = 0; b < StarSystem.list.size; ++b)
				if (StarSystem.list[b].ownerFaction == fac) ++stars;

			if (stars == 0 && !fac.isPlayerControlled) continue;

			string names = "";

			for (int b = 0; b < fac.players.size; ++b)
			{
				Player p = TNManager.GetPlayer(fac.players[b]);
				if (p == null) continue;
				names += (names.Length == 0) ? p.name : ", " + p.name;
			}

			if (text.Length != 0) text += "\n";
			text += "[" + NGUIText.EncodeColor(fac.color) + "]" + fac.name + "[-]";
			if (names.Length != 0) text += " (" + names + ")";
			text += ": " + stars;
		}
		label.text = text;
	}
}
