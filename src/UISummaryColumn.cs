/*
 * Shows one faction's end-of-game statistics in a column and reveals the labels one after another.
 * Start picks a faction by index among those with maxShips above zero and fills each label. Update
 * enables label i once i × 0.25 real seconds have passed.
 */
using UnityEngine;
using TNet;

/// <summary>
/// Update a row of statistics.
/// </summary>

public class UISummaryColumn : MonoBehaviour
{
	const float secPerRow = 0.25f;

	public int column = -1;
	public UILabel[] labels;

	GameFaction mFaction;
	float mStart;

	int GetStat (int index)
	{
		switch (index)
		{
			case 0: return mFaction.ownedStars;
			// Gives captured stars minus one, never below zero: 0 or 1 gives 0, and 3 gives 2.
			case 1: return Mathf.Max(1, mFaction.starsCaptured) - 1;
			case 2: return mFaction.starsLost;
			case 3: return mFaction.maxStars;
			case 4: return mFaction.shipsCreated;
			case 5: return mFaction.shipsLost;
			case 6: return mFaction.maxShips;
			default: return 0;
		}
	}

	void Start ()
	{
		mStart = Time.realtimeSinceStartup;
		List<GameFaction> list = new List<GameFaction>();

		for (int i = 0; i < GameFaction.list.size; ++i)
		{
			GameFaction f = GameFaction.list[i];
			if (f.maxShips > 0) list.Add(f);
		}

		if (column == -1)
		{
			for (int i = 0; i < labels.Length; ++i)
				labels[i].enabled = false;
		}
		else if (column < list.size)
		{
			mFaction = list[column];

			for (int i = 0; i < labels.Length; ++i)
			{
				UILabel lbl = labels[i];
				lbl.text = GetStat(i).ToString();
				lbl.color = mFaction.color;
				lbl.enabled = false;
			}
		}
		else
		{
			// A column past the last eligible faction is blanked and disabled, so Update never
			// reveals it.
			for (int i = 0; i < labels.Length; ++i) labels[i].text = null;
			enabled = false;
		}
	}

	void Update ()
	{
		bool done = true;

		for (int i = 0; i < labels.Length; ++i)
		{
			UILabel lbl = labels[i];

			// Label 2 shows once more than 0.5 s have passed, and done stays false until the last
			// label is shown.
			if (Mathf.Clamp01(Time.realtimeSinceStartup - mStart - i * secPerRow) > 0f)
			{
				lbl.enabled = true;
			}
			else
			{
				done = false;
			}
		}

		if (done) enabled = false;
	}
}
