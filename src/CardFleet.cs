/*
 * Moves ships from the strongest fleet at the target that is not this faction's into this
 * faction's fleet there: up to 50 when this faction owns the target, otherwise up to 25.
 */
using UnityEngine;

public class CardFleet : GameCard
{
	public override void Activate ()
	{
		StarSystem.Fleet fd = target.dominantFleet;
		StarSystem.Fleet fs = target.secondaryFleet;

		if (fd == null) return;

		// When this faction dominates, ships are taken from the secondary fleet instead.
		StarSystem.Fleet fo = (fd.faction == faction) ? fs : fd;

		if (fo == null) return;

		int count = (target.ownerFaction == faction) ? 50 : 25;
		// Capped by the fleet's size: an owner facing 30 enemy ships moves all 30.
		int numMoving = Mathf.Min(count, fo.size);

		if (numMoving > 0)
		{
			target.ModifyFleetSize(fo, -numMoving, false, true);
			target.ModifyFleetSize(target.GetFleet(faction), numMoving, false, true);
		}
		if (isVisible) target.Mark(StarSystem.MarkType.Ability, faction.color);
	}
}
