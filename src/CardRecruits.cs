using UnityEngine;

public class CardRecruits : GameCard
{
	public override void Activate ()
	{
		if (TNManager.isHosting)
		{
			int maxFleetSize = 0;

			// Own system gives the most recruits, a system where the caster already has ships
			// fewer, any other the fewest.
			if (target.ownerFaction == faction)
			{
				maxFleetSize = GameManager.random.Range(30, 40);
			}
			else if (target.GetFleet(faction).size > 0)
			{
				maxFleetSize = GameManager.random.Range(20, 30);
			}
			else
			{
				maxFleetSize = GameManager.random.Range(5, 10);
			}
			target.ModifyFleetSize(target.GetFleet(faction), maxFleetSize, false, true);
		}
		if (isVisible) target.Mark(StarSystem.MarkType.Ability, faction.color);
	}
}
