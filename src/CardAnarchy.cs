/*
 * Against an owned target, the host causes anarchy unless the owner holds Patriotism, in which
 * case this faction only gains 20 control.
 */
using UnityEngine;

public class CardAnarchy : GameCard
{
	public override void Activate ()
	{
		if (TNManager.isHosting && target.ownerFaction != null)
		{
			if (target.ownerFaction.GetCard<CardPatriotism>() == null)
			{
				target.CauseAnarchy();
			}
			else
			{
				target.IncreaseControl(faction, 20);
			}
		}
		if (isVisible) target.Mark(StarSystem.MarkType.Ability, faction.color);
	}
}
