/*
 * When an opposing faction plays it, all of that faction's systems are hidden from the player
 * again by clearing their visited flag, and the camera bounds are refreshed.
 */
using UnityEngine;

/// <summary>
/// Custom card action.
/// </summary>

public class CardStealth : GameCard
{
	public override void Activate()
	{
		if (faction != GameFaction.playerControlled)
		{
			for (int b = 0; b < StarSystem.list.size; ++b)
			{
				StarSystem sys = StarSystem.list[b];

				if (sys != null && sys.ownerFaction == faction)
				{
					sys.visitedByPlayer = false;
					GameCamera.boundsChanged = true;
				}
			}
		}
	}
}
