/*
 * While the card lasts, the hyperspace route between source and target is one size larger, and
 * Deactivate takes that size back on expiry.
 */
using UnityEngine;

/// <summary>
/// Custom card action.
/// </summary>

public class CardStabilize : GameCard
{
	HyperspaceRoute mRoute;

	public override void Activate()
	{
		mRoute = HyperspaceRoute.Get(source, target);
		if (mRoute != null) ++mRoute.size;
		base.Activate();
	}

	protected override void Deactivate()
	{
		if (mRoute != null) --mRoute.size;
		base.Deactivate();
	}
}
