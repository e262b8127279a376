/*
 * The host raises this faction's control over the target by an amount that depends on who holds or
 * contests it, then marks the target when visible.
 */
using UnityEngine;

public class CardBribe : GameCard
{
	public override void Activate ()
	{
		if (TNManager.isHosting)
		{
			GameFaction opposingFaction = target.ownerFaction;
			bool enemyPresent = (opposingFaction != null && opposingFaction != faction);

			// An unowned target still counts as contested when another faction's fleet there has
			// control above 20.
			if (!enemyPresent && target.owner == null)
			{
				for (int i = 0; i < target.fleets.size; ++i)
				{
					StarSystem.Fleet fo = target.fleets[i];

					if (fo.faction != faction && fo.control > 20)
					{
						enemyPresent = true;
						break;
					}
				}
			}

			int control = enemyPresent ? 65 : 100;

			if (opposingFaction != null)
			{
				if (opposingFaction.GetCard<CardPatriotism>() != null)
				{
					// With Patriotism, control shrinks with owner size and stays within 15 to 30:
					// size 8 gives 22, and size 20 gives 15.
					control = Mathf.Clamp(30 - target.owner.size, 15, 30);
				}
				else if (faction.GetCard<CardPropaganda>(target) != null)
				{
					// Propaganda on the target lifts control to 75 to 100: an owner of size 10
					// gives 90.
					control = Mathf.Clamp(100 - target.owner.size, 75, 100);
				}
			}
			
			target.IncreaseControl(faction, control);
		}
		if (isVisible) target.Mark(StarSystem.MarkType.Ability, faction.color);
	}
}
