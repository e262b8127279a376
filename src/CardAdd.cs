/*
 * The host alone creates the route from source to target and syncs routes; when visible, both ends
 * get a white mark.
 */
using UnityEngine;

public class CardAdd : GameCard
{
	public override void Activate ()
	{
		if (TNManager.isHosting)
		{
			HyperspaceRoute.Create(source, target);
			Hyperspace.SyncRoutes();
		}

		if (isVisible)
		{
			source.Mark(StarSystem.MarkType.Ability, Color.white);
			target.Mark(StarSystem.MarkType.Ability, Color.white);
		}
	}
}
