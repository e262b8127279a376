/*
 * Sends up to 25 of the faction's ships from source to target through hyperspace, with only the
 * host changing fleets. When it expires, it marks the target.
 */
using UnityEngine;

/// <summary>
/// Custom card action.
/// </summary>

public class CardTeleport : GameCard
{
	public override void Activate()
	{
		StarSystem.Fleet sourceFleet = source.GetFleet(faction);
		int moved = Mathf.Min(25, sourceFleet.size);

		if (moved > 0)
		{
			if (TNManager.isHosting)
			{
				source.ModifyFleetSize(sourceFleet, -moved, false, false);
				Hyperspace.AddShips(moved, faction.uid, source, target, 0.1f);
			}
			// Every peer sets the lifetime, not just the host; a 20-second trip gives 2 seconds.
			duration = 0.1f * Hyperspace.GetTravelTime(source, target);
		}
	}
	protected override void Deactivate()
	{
		if (isVisible) target.Mark(StarSystem.MarkType.Ability, faction.color);
	}
}
