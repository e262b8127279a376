using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules the game level's features rest on, on the Small galaxy (Seed 1234, Players 3: homes Star 31, 14 and 26 of
/// Factions 1, 2 and 3; Factions 4 to 6 own nothing). No faction is taken, so nothing moves unless a test says so.
/// </summary>

public class RulesTests : GameLevelTest
{
	void Small () { Play("Small"); }

	void Add (string star, int faction, int ships)
	{
		StarSystem s = Star(star);
		s.ModifyFleetSize(s.GetFleet(Faction(faction)), ships, false, false);
	}

	void Cast (string card, int faction, string star) { Star(star).PlayCard(CardDeck.GetCard(card), Faction(faction), null, false); }

	int Control (string star, int faction) { return Star(star).GetFleet(Faction(faction)).control; }

	[Fact]
	public void ControlAndOwnershipChange ()
	{
		Small();
		StarSystem s = Star("Star 13");
		s.IncreaseControl(Faction(2), 60);
		Assert.Null(s.ownerFaction);
		s.IncreaseControl(Faction(2), 40);
		Assert.Same(Faction(2), s.ownerFaction);
		Assert.Equal(2, Faction(2).starsCaptured);

		// Another faction's control eats the owner's; under 20 the star is lost, at 100 it is taken
		s.IncreaseControl(Faction(3), 85);
		Assert.Equal(15, Control("Star 13", 2));
		Assert.Null(s.ownerFaction);
		Assert.Equal(1, Faction(2).starsLost);
		s.IncreaseControl(Faction(3), 15);
		Assert.Same(Faction(3), s.ownerFaction);

		// Ships at a star win control over time: 5 a second for a large enough fleet, twice that in a nebula
		Add("Star 5", 4, 30);
		Add("Star 4", 5, 30);
		Wait(3.2f);
		Assert.InRange(Control("Star 5", 4), 10, 20);
		Assert.Equal(2 * Control("Star 5", 4), Control("Star 4", 5));
		Wait(20f);
		Assert.Same(Faction(4), Star("Star 5").ownerFaction);
	}

	[Fact]
	public void PatriotismAndPropagandaChangeControlGrowth ()
	{
		Small();
		// Faction 4 brings 30 ships to three home stars whose own ships are gone
		string[] homes = { "Star 31", "Star 14", "Star 26" };
		for (int i = 0; i < 3; ++i)
		{
			Add(homes[i], i + 1, -10);
			Add(homes[i], 4, 30);
		}
		Cast("Propaganda", 4, "Star 14");
		Cast("Patriotism", 3, "Star 26");
		Wait(3.2f);

		int plain = Control("Star 31", 4);
		Assert.InRange(plain, 10, 20);
		Assert.Equal(2 * plain, Control("Star 14", 4));
		Assert.Equal(0, Control("Star 26", 4));
		Assert.Equal(100, Control("Star 26", 3));
	}

	/// <summary>Faction 4 fights Faction 2 at Star 14, Faction 5 fights Faction 3 at Star 26, Faction 6 fights Faction 1 at Star 31, 40 ships each.</summary>
	int[] Battle (string card, int faction, string star, string card2, int faction2, string star2)
	{
		Small();
		for (int i = 0; i < GameFaction.list.size; ++i) GameFaction.list[i].personality = GameFaction.Personality.None;
		string[] homes = { "Star 31", "Star 14", "Star 26" };
		for (int i = 0; i < 3; ++i)
		{
			Add(homes[i], i + 1, 30);
			Add(homes[i], i == 0 ? 6 : i + 3, 40);
		}
		if (card != null) Cast(card, faction, star);
		if (card2 != null) Cast(card2, faction2, star2);
		GameManager.gameStarted = true;
		Wait(4f);
		int[] lost = new int[7];
		for (int i = 1; i <= 6; ++i) lost[i] = Faction(i).shipsLost;
		return lost;
	}

	[Fact]
	public void CombatWithDefenseAndOffense ()
	{
		// Owners staying put lose fewer ships than attackers
		int[] lost = Battle(null, 0, null, null, 0, null);
		Assert.True(lost[1] > 0 && lost[6] > lost[1]);

		// Offense turns it round; Defense makes the attacker lose far more
		lost = Battle("Offense", 4, "Star 14", "Defense", 3, "Star 26");
		Assert.True(lost[4] > 0 && lost[2] > lost[4]);
		Assert.True(lost[3] > 0 && lost[5] > 3 * lost[3]);
		Assert.True(2 * lost[2] > 3 * lost[1] && lost[5] > lost[6]);
	}

	[Fact]
	public void CountersCancelCards ()
	{
		Small();
		Cast("Offense", 4, "Star 14");
		Cast("Propaganda", 4, "Star 31");
		Cast("Stealth", 2, "Star 14");
		Assert.NotNull(Faction(2).GetEnemyCard<CardOffense>(Star("Star 14")));
		Assert.NotNull(Faction(1).GetEnemyCard<CardPropaganda>(Star("Star 31")));
		Assert.NotNull(Faction(2).GetCard<CardStealth>());

		Cast("Defense", 2, "Star 14");
		Cast("Patriotism", 1, "Star 31");
		Cast("Spy", 3, "Star 14");
		Assert.Null(Faction(2).GetEnemyCard<CardOffense>(Star("Star 14")));
		Assert.Null(Faction(1).GetEnemyCard<CardPropaganda>(Star("Star 31")));
		Assert.Null(Faction(2).GetCard<CardStealth>());
		Assert.Equal(2, Faction(4).cards.size);
	}

	[Fact]
	public void ShipLimitCountsShipsInHyperspace ()
	{
		Small();
		StarSystem home = Star("Star 31");
		GameFaction f = Faction(1);

		// A star holds at most 50 ships
		Assert.Equal(40, home.ModifyFleetSize(home.owner, 100, true, false));

		// One hyperspace entry carries 60 ships; with 50 at home only 10 more fit under the faction's 120
		Hyperspace.AddShips(60, f.uid, home, Star("Star 13"), 10f);
		Assert.Equal(60, Hyperspace.CountShips(f.uid));
		Assert.Equal(60, Hyperspace.CountIncomingShips(Star("Star 13"), f.uid));
		Assert.Equal(120, f.shipLimit);
		Assert.Equal(10, Star("Star 24").ModifyFleetSize(Star("Star 24").GetFleet(f), 30, true, false));
		f.UpdateShipCount();
		Assert.Equal(120, f.ownedShips);
	}

	[Fact]
	public void RoutesMayNotCross ()
	{
		Small();
		HyperspaceRoute.RemoveAll();
		StarSystem a = Star("Star 2"), b = Star("Star 3"), c = Star("Star 5"), d = Star("Star 13");
		a.position = new Vector3(0f, 0f, 0f);
		b.position = new Vector3(4f, 0f, 0f);
		c.position = new Vector3(4f, 0f, 4f);
		d.position = new Vector3(0f, 0f, 4f);
		HyperspaceRoute.Create(a, c);
		Assert.False(HyperspaceRoute.CanCreate(b, d, 1f));
		Assert.False(HyperspaceRoute.CanCreate(a, c, 1f));
		Assert.True(HyperspaceRoute.CanCreate(a, b, 1f));
		Assert.True(HyperspaceRoute.CanCreate(c, d, 1f));
		b.position = new Vector3(11f, 0f, 0f);
		Assert.False(HyperspaceRoute.CanCreate(a, b, 1f));
	}

	static int Hops (StarSystem from, StarSystem to)
	{
		List<StarSystem> seen = new List<StarSystem>();
		List<StarSystem> ring = new List<StarSystem>();
		ring.Add(from);
		seen.Add(from);

		for (int hops = 0; ring.Count > 0; ++hops)
		{
			List<StarSystem> next = new List<StarSystem>();
			foreach (StarSystem s in ring)
			{
				if (s == to) return hops;
				for (int r = 0; r < s.routes.size; ++r)
				{
					StarSystem n = s.routes[r].GetRemoteSystem(s);
					if (!seen.Contains(n)) { seen.Add(n); next.Add(n); }
				}
			}
			ring = next;
		}
		return 1000;
	}

	[Fact]
	public void GalaxyPlacesHomeStarsApart ()
	{
		for (int seed = 1; seed <= 5; ++seed)
		{
			Play("Large", false, "Seed", seed.ToString(), "Players", "6");
			List<StarSystem> homes = new List<StarSystem>();
			for (int i = 0; i < StarSystem.list.size; ++i)
				if (StarSystem.list[i].ownerFaction != null) homes.Add(StarSystem.list[i]);

			for (int i = 0; i < homes.Count; ++i)
			{
				Assert.True(homes[i].routes.size > 1 && homes[i].anomaly != StarSystem.Anomaly.Nebula);
				for (int j = i + 1; j < homes.Count; ++j) Assert.True(Hops(homes[i], homes[j]) > 1);
			}
		}
	}
}
