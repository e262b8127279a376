/*
 * For each star system this faction owns, the host purges enemies and marks the systems where a
 * purge happened, while clients mark the owned systems that are not at peace.
 */
using UnityEngine;

public class CardPurge : GameCard
{
	public override void Activate ()
	{
		for (int i = 0; i < StarSystem.list.size; ++i)
		{
			StarSystem ss = StarSystem.list[i];

			if (ss.ownerFaction == faction)
			{
				if (TNManager.isHosting)
				{
					if (ss.PurgeEnemies() && isVisible) ss.Mark(StarSystem.MarkType.Ability, faction.color);
				}
				else if (!ss.isAtPeace && isVisible)
				{
					ss.Mark(StarSystem.MarkType.Ability, faction.color);
				}
			}
		}
	}
}
