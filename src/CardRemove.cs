/*
 * The host alone removes the route between source and target and syncs routes; when visible, both
 * ends get a white mark.
 */
using UnityEngine;

public class CardRemove : GameCard
{
	public override void Activate ()
	{	
		if (TNManager.isHosting)
		{
			HyperspaceRoute.Remove(source, target);
			Hyperspace.SyncRoutes();
		}
		if (isVisible)
		{
			source.Mark(StarSystem.MarkType.Ability, Color.white);
			target.Mark(StarSystem.MarkType.Ability, Color.white);
		}
	}
}
