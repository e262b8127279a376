/*
 * When the local player's card is played, every system owned by the target's faction is marked as
 * visited by the player, and the camera bounds are flagged for recalculation.
 */
using UnityEngine;

/// <summary>
/// Custom card action.
/// </summary>

public class CardSpy : GameCard
{
	public override void Activate()
	{
		if (faction == GameFaction.playerControlled)
		{
			GameFaction fac = target.ownerFaction;

			if (fac != null)
			{
				for (int b = 0; b < StarSystem.list.size; ++b)
				{
					StarSystem sys = StarSystem.list[b];
					
					if (sys != null && sys.ownerFaction == fac)
					{
						sys.visitedByPlayer = true;
						GameCamera.boundsChanged = true;
					}
				}
			}
		}
	}
}
