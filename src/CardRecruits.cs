/*
 * The host adds random recruits to this faction's fleet at the target: 30 to 40 when it owns the
 * system, 20 to 30 when it already has ships there, otherwise 5 to 10.
 */
using UnityEngine;

public class CardRecruits : GameCard
{
	public override void Activate ()
	{
		if (TNManager.isHosting)
		{
			int recruits = 0;

			if (target.ownerFaction == faction)
			{
				recruits = GameManager.random.Range(30, 40);
			}
			else if (target.GetFleet(faction).size > 0)
			{
				recruits = GameManager.random.Range(20, 30);
			}
			else
			{
				recruits = GameManager.random.Range(5, 10);
			}
			target.ModifyFleetSize(target.GetFleet(faction), recruits, false, true);
		}
		if (isVisible) target.Mark(StarSystem.MarkType.Ability, faction.color);
	}
}
