/*
 * The host kills a random share, 75 to 90 percent, of every other faction's nonempty fleet at the
 * target; when visible, particles are emitted and the target is marked.
 */
using UnityEngine;

public class CardExplosion : GameCard
{
	public override void Activate ()
	{
		int deaths = 0;

		if (TNManager.isHosting)
		{
			for (int i = 0; i < target.fleets.size; ++i)
			{
				StarSystem.Fleet fo = target.fleets[i];

				if (fo.faction == faction || fo.size == 0) continue;

				// Integer math rounds down: 40 ships at 80 lose 32.
				int killCount = fo.size * GameManager.random.Range(75, 90) / 100;
				deaths += killCount;
				target.ModifyFleetSize(fo, -killCount, false, true);
			}
		}

		// If visible, play the explosion
		if (isVisible)
		{
			// On non-hosts deaths stays zero.
			target.combatParticles.Emit(deaths);
			target.Mark(StarSystem.MarkType.Ability, faction.color);
		}
	}
}
