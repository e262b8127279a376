/*
 * Shrinks the route between source and target by one while active, and restores that same route on
 * deactivation.
 */
using UnityEngine;

public class CardDegrade  : GameCard
{
	HyperspaceRoute mRoute;

	public override void Activate ()
	{
		mRoute = HyperspaceRoute.Get(source, target);
		if (mRoute != null) --mRoute.size;
		base.Activate();
	}

	protected override void Deactivate ()
	{
		if (mRoute != null) ++mRoute.size;
		base.Deactivate();
	}
}
