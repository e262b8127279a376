using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A game level played through the start's builder and input commands.
/// Small, Seed 1234, Players 3: Faction 1's home is Star 31 (routes to Star 13 and Star 24).
/// </summary>

public abstract class GameLevelTest : GameTest
{
	protected StarSystem Star (string name) { return Find(name).GetComponent<StarSystem>(); }

	protected static GameFaction Faction (int i) { return GameFaction.list[i - 1]; }

	/// <summary>Load a game level with the tutorial and the anomaly hints off unless asked for.</summary>
	protected void Play (string level, bool tutorial = false, params string[] prefs)
	{
		PlayerPrefs.SetInt("Tutorial", tutorial ? 1 : 0);
		PlayerPrefs.SetInt("Hints", 0);
		string[] all = new string[prefs.Length + 4];
		all[0] = "Seed"; all[1] = "1234"; all[2] = "Players"; all[3] = "3";
		prefs.CopyTo(all, 4);
		Load(level, all);
	}

	protected UIGameCard Card (string name) { return Find(name).GetComponent<UIGameCard>(); }

	protected void Take ()
	{
		Do("click Faction 1");
		Wait(0.5f);
	}
}

public class GameLevelTests : GameLevelTest
{
	string Layout ()
	{
		string s = "";
		for (int i = 0; i < StarSystem.list.size; ++i)
		{
			StarSystem sys = StarSystem.list[i];
			s += sys.name + sys.position + (sys.ownerFaction != null ? sys.ownerFaction.name : "") + sys.routes.size + ";";
		}
		return s;
	}

	[Fact]
	public void StartGame ()
	{
		string[] levels = { "Small", "Medium", "Large" };
		int[] counts = { 15, 23, 32 };

		for (int i = 0; i < 3; ++i)
		{
			Play(levels[i]);
			Assert.Equal(counts[i], StarSystem.list.size);
		}

		for (int p = 2; p <= 6; ++p)
		{
			Play("Large", false, "Players", p.ToString());
			List<GameFaction> homes = new List<GameFaction>();
			for (int i = 0; i < StarSystem.list.size; ++i)
				if (StarSystem.list[i].ownerFaction != null && !homes.Contains(StarSystem.list[i].ownerFaction)) homes.Add(StarSystem.list[i].ownerFaction);
			Assert.Equal(p, homes.Count);
		}

		Play("Small");
		string layout = Layout();
		Do("load Small");
		Assert.Equal(layout, Layout());
		Assert.Equal(3, Object.FindObjectsOfType<UIFactionChoice>().Length);
		Assert.Equal(GameFaction.Personality.Simple, Faction(2).personality);
		Assert.Contains("Faction Title: Choose your faction", Screen());
		Assert.False(GameManager.gameStarted);
		Assert.False(Star("Star 31").visitedByPlayer);

		Take();
		Assert.Same(Faction(1), GameFaction.playerControlled);
		Assert.True(GameManager.gameStarted);
		Assert.Contains("Status Text: You now lead Faction 1.", Screen());
		Assert.True(Star("Star 31").visitedByPlayer);
		Assert.False(Star("Star 14").visitedByPlayer);
	}

	[Fact]
	public void StarsBuildShipsFightAndChangeOwner ()
	{
		Play("Small");
		Take();
		StarSystem home = Star("Star 31");
		Assert.Equal(10, home.owner.size);
		Wait(60f);
		Assert.Equal(50, home.owner.size);
		Assert.True(Faction(1).shipsCreated >= 40);

		// The AI factions spread out: stars change owner (takeover mark, stats, player list)
		Assert.True(Faction(2).ownedStars > 1 && Faction(3).ownedStars > 1);
		Assert.True(Faction(2).starsCaptured > 1 && Faction(2).maxStars == Faction(2).ownedStars);
		Assert.NotNull(Find("Takeover(Clone)"));
		Assert.Contains("Faction 2[-]: " + Faction(2).ownedStars, Screen());

		// The player's ships meet Faction 2's at Star 13: both fleets shrink
		Do("drag Star 31 Star 13");
		int lost1 = Faction(1).shipsLost, lost2 = Faction(2).shipsLost;
		Wait(30f);
		Assert.True(Faction(1).shipsLost > lost1 && Faction(2).shipsLost > lost2);
	}

	[Fact]
	public void RedirectFleet ()
	{
		Play("Small");
		Take();
		StarSystem home = Star("Star 31"), next = Star("Star 13");
		Do("drag Star 31 Star 13");
		Assert.Same(next, home.owner.route.GetRemoteSystem(home));
		Assert.True(Find("Galaxy/Stars/Star 31/Arrow").activeInHierarchy);

		Wait(1f);
		Assert.Contains("hyperspace Faction 1 Star 31 -> Star 13: ", Screen());
		Assert.True(Hyperspace.CountIncomingShips(next, Faction(1).uid) > 1);
		Wait(8f);
		Assert.True(next.GetFleet(Faction(1)).size > 4, "" + next.GetFleet(Faction(1)).size);

		Do("click Star 31");
		Assert.Null(home.owner.route);
		Wait(5f);
		Assert.Equal(0, Hyperspace.CountShips(Faction(1).uid));
		Assert.Null(Find("Galaxy/Stars/Star 31/Arrow"));
		Assert.True(home.owner.size > 0);
	}

	/// <summary>A fresh start: choose the cards in the Menu's deck (unranked: 12 ability points, 14 with the extra points),
	/// load Small, take Faction 1 and wait until every card has recharged.</summary>
	void PlayWith (params string[] cards)
	{
		EngineLoop.Reset();
		CardDeck.list.Clear();
		PlayerPrefs.SetInt("Ranked", 0);
		Play("Menu");
		Do("click Open Abilities");
		Wait(0.1f);
		for (int i = 0; i < cards.Length; ++i) { Do("click " + cards[i]); Do("click Choose Ability"); }
		Do("click Done");
		Do("load Small");
		Take();
		Wait(181f);
	}


	T Active<T> (string star) where T : GameCard { return Faction(1).GetCard<T>(Star(star)); }

	int Ships (string star, int faction) { return Star(star).GetFleet(Faction(faction)).size; }

	[Fact]
	public void CardsOnOneStar ()
	{
		// Decks of 13 points: the extra points recorded by the billing stand-in raise the 12 to 14
		Unibiller.TestRecordPurchase(IAP.extraPoints);
		PlayWith("Spy", "Stealth", "Patriotism", "Defense", "Recruits", "Explosion");
		GameFaction me = Faction(1);
		Assert.Same(Faction(3), Star("Star 24").ownerFaction);

		// Spy goes on enemy stars only: the neighbours light up, not the player's own star, where it does nothing
		Do("click Spy");
		Wait(0.5f);
		Assert.True(Star("Star 24").highlightAlpha > 0.9f && Star("Star 13").highlightAlpha > 0.9f);
		Assert.True(Star("Star 31").highlightAlpha < 0.1f);
		Do("click Star 31");
		Assert.Equal(0, me.cards.size);
		Assert.True(Card("Spy").canActivate);

		// Spy on Faction 3's star reveals all its stars; the card cools down
		Assert.False(Star("Star 2").visitedByPlayer);
		Do("click Star 24");
		Assert.NotNull(Active<CardSpy>("Star 24"));
		Assert.True(Star("Star 2").visitedByPlayer);
		Assert.Equal(1f, Card("Spy").filledSprite.fillAmount);
		Assert.False(Card("Spy").canActivate);

		// Stealth fades the player's faction out
		Do("click Stealth");
		Do("click Star 31");
		Wait(1f);
		Assert.Equal(0f, me.alpha);

		// Patriotism and Defense start on the player's own star
		Do("click Patriotism");
		Do("drop Patriotism Star 31");
		Do("click Defense");
		Do("click Star 31");
		Assert.NotNull(Active<CardPatriotism>("Star 31"));
		Assert.NotNull(Active<CardDefense>("Star 31"));

		// Recruits puts 5 to 9 ships at an enemy star; Explosion there kills 75-89% of the enemy's ships
		int theirs = Ships("Star 24", 3);
		Do("click Recruits");
		Do("click Star 24");
		Assert.InRange(Ships("Star 24", 1), 5, 9);
		Wait(0.5f);
		Do("click Explosion");
		Do("click Star 24");
		Assert.InRange(Ships("Star 24", 3), theirs - theirs * 89 / 100, theirs - theirs * 75 / 100);

		// The next deck, with Recruits again to bring ships there: Offense and Propaganda start on Star 24; Anarchy frees
		// the star, Bribe wins control of it
		PlayWith("Recruits", "Offense", "Propaganda", "Anarchy", "Bribe", "Purge");
		me = Faction(1);
		Do("click Recruits");
		Do("click Star 24");
		Do("click Offense");
		Do("click Star 24");
		Do("click Propaganda");
		Do("click Star 24");
		Assert.NotNull(Active<CardOffense>("Star 24"));
		Assert.NotNull(Active<CardPropaganda>("Star 24"));
		Do("click Anarchy");
		Do("click Star 24");
		Assert.Null(Star("Star 24").ownerFaction);
		Assert.Equal(50, Star("Star 24").GetFleet(Faction(3)).control);
		Do("click Bribe");
		Do("click Star 24");
		Assert.Equal(65, Star("Star 24").GetFleet(me).control);

		// Purge clears enemy ships from the player's stars
		StarSystem home = Star("Star 31");
		home.ModifyFleetSize(home.GetFleet(Faction(2)), 8, false, false);
		Do("click Purge");
		Do("click Star 31");
		Assert.Equal(0, Ships("Star 31", 2));
	}

	[Fact]
	public void CardsBetweenTwoStars ()
	{
		PlayWith("Degrade", "Stabilize", "Add", "Remove");
		StarSystem home = Star("Star 31"), s13 = Star("Star 13"), s24 = Star("Star 24"), far = null;
		for (int i = 0; i < StarSystem.list.size && far == null; ++i)
			if (HyperspaceRoute.CanCreate(home, StarSystem.list[i], 1f)) far = StarSystem.list[i];
		Assert.NotNull(far);

		// Degrade narrows a route, Stabilize widens one
		Do("click Degrade");
		Do("drop Star 31 Star 13");
		Do("click Stabilize");
		Do("drop Star 31 Star 24");
		Assert.Equal(-1, HyperspaceRoute.Get(home, s13).size);
		Assert.Equal(1, HyperspaceRoute.Get(home, s24).size);

		// Add makes a new route, Remove takes it away again
		Do("click Add");
		Do("drop Star 31 " + far.name);
		Assert.NotNull(HyperspaceRoute.Get(home, far));
		Assert.Contains(far.name, Screen().Split("star Star 31 ")[1].Split('\n')[0]);
		Do("click Remove");
		Do("drop Star 31 " + far.name);
		Assert.Null(HyperspaceRoute.Get(home, far));

		// Degrade and Stabilize end after 60 seconds and undo their change
		Wait(61f);
		Assert.Equal(0, HyperspaceRoute.Get(home, s13).size);
		Assert.Equal(0, HyperspaceRoute.Get(home, s24).size);

		// Teleport sends up to 25 ships at once through hyperspace to any star (the last deck also holds Fleet)
		PlayWith("Teleport", "Fleet");
		home = Star("Star 31");
		int ships = home.owner.size;
		Do("click Teleport");
		Do("drop Star 31 Star 2");
		Assert.Equal(ships - 25, home.owner.size);
		Assert.Contains("hyperspace Faction 1 Star 31 -> Star 2: 25 ships", Screen());
		Wait(2f);
		Assert.DoesNotContain("Star 31 -> Star 2", Screen());
		Assert.True(Star("Star 2").GetFleet(Faction(1)).size > 20);

		// Fleet takes up to 25 of Faction 2's ships at Star 13 over to the player
		int theirs = Ships("Star 13", 2);
		Do("click Fleet");
		Do("click Star 13");
		Assert.Equal(System.Math.Min(25, theirs), Ships("Star 13", 1));
		Assert.Equal(theirs - Ships("Star 13", 1), Ships("Star 13", 2));
	}

	[Fact]
	public void AIFactionsSendFleetsAndPlayCards ()
	{
		Play("Small", false, GameManager.challengeKey, "Hard");
		Assert.Equal(GameFaction.Personality.Offensive, Faction(2).personality);
		Take();
		List<string> played = new List<string>();
		bool sent = false;

		for (int t = 0; t < 200; ++t)
		{
			Wait(1f);
			sent |= Hyperspace.CountShips(Faction(2).uid) > 0;
			for (int i = 1; i < 3; ++i)
				for (int c = 0; c < Faction(i + 1).cards.size; ++c)
					if (!played.Contains(Faction(i + 1).cards[c].card.name)) played.Add(Faction(i + 1).cards[c].card.name);
		}
		Assert.True(sent);
		Assert.Contains("Offense", played);
		Assert.Contains("Propaganda", played);
		Assert.True(Faction(2).ownedStars > 3);

		// A card another faction (one with no card in play) plays where the player sees it is listed in its colour, then leaves the list
		Star("Star 31").PlayCard(CardDeck.GetCard("Propaganda"), Faction(4), null, false);
		Wait(0.5f);
		UIGameCard shown = Card("Propaganda");
		Assert.Same(Faction(4), shown.faction);
		Assert.False(shown.ownedByPlayer || shown.canActivate);
		Assert.Contains("Card Face/Title: Propaganda", Screen());
		Wait(50f);
		Assert.Null(Find("Propaganda"));
	}

	[Fact]
	public void WhatThePlayerSees ()
	{
		Play("Small");
		Take();
		Wait(5f);
		Assert.False(Star("Star 13").visitedByPlayer);
		Assert.True(Star("Star 13").playerRouteAlpha < 0.01f && Star("Star 31").playerRouteAlpha > 0.99f);

		// Only the visible home star shows its fleet count
		UIStarHUD[] huds = Object.FindObjectsOfType<UIStarHUD>();
		int shown = 0;
		for (int i = 0; i < huds.Length; ++i) if (huds[i].label.enabled) { ++shown; Assert.Same(Star("Star 31"), huds[i].star); }
		Assert.Equal(1, shown);
		Assert.Contains("Ships: [FF3333]15", Screen());

		// The camera frames the home star and its neighbours
		Bounds b = new Bounds(Star("Star 31").position, Vector3.zero);
		b.Encapsulate(Star("Star 13").position);
		b.Encapsulate(Star("Star 24").position);
		Vector3 cam = Camera.main.transform.position;
		Assert.True(Mathf.Abs(cam.x - b.center.x) < 0.2f && Mathf.Abs(cam.z - b.center.z) < 0.2f, cam.ToString());

		// Ships sent to Star 13 make it visited and show their count there
		Do("drag Star 31 Star 13");
		Wait(8f);
		Assert.True(Star("Star 13").visitedByPlayer);
		Assert.Contains("Ships: [FF3333]" + Star("Star 13").GetFleet(Faction(1)).size, Screen());
		Assert.DoesNotContain("Exception", log.ToString());

		// Spy reveals Faction 2's stars, its Stealth hides them again
		Star("Star 14").PlayCard(CardDeck.GetCard("Spy"), Faction(1), null, false);
		Assert.True(Star("Star 14").visitedByPlayer);
		Star("Star 14").PlayCard(CardDeck.GetCard("Stealth"), Faction(2), null, false);
		Assert.False(Star("Star 14").visitedByPlayer);
	}

	[Fact]
	public void TutorialPausesAtEachStepThenEnds ()
	{
		Play("Small", true);
		Take();
		string[] steps = { "This is your home star", "Stars are linked", "Drag from your star" };

		for (int i = 0; i < steps.Length; ++i)
		{
			Assert.Contains("Tooltip Text: " + steps[i], Screen());
			Assert.Equal(0f, Time.timeScale);
			float t = GameTime.time;
			Wait(3f);
			Assert.Equal(t, GameTime.time);
			Do("click Close Tooltip");
			Assert.Equal(1f, Time.timeScale);
			Wait(1.5f);
		}

		Do("drag Star 31 Star 13");
		Assert.DoesNotContain("Tooltip Text", Screen());
		Wait(8f);
		Assert.Contains("Tooltip Text: Your ships have arrived", Screen());
		Do("click Close Tooltip");
		Wait(6f);
		Assert.Contains("Status Text: Take over the stars", Screen());

		for (int i = 0; i < 3 && PlayerPrefs.GetInt("Tutorial", 1) != 0; ++i)
		{
			Wait(30f);
			Do("click Close Tooltip");
		}
		Assert.Equal(0, PlayerPrefs.GetInt("Tutorial", 1));

		// Finished: a new game shows no tooltip
		Do("load Small");
		Take();
		Wait(3f);
		Assert.DoesNotContain("Tooltip Text", Screen());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void GameEndShowsTheResultAndAwardsExperience ()
	{
		Play("Small");
		Take();
		Wait(125f);
		Assert.Contains("Game Time: 2:05", Screen());
		Assert.NotNull(Find("Card List"));
		int exp = PlayerProfile.experience;

		// Faction 2 and 3 lose every star and ship: they are eliminated and the player wins
		EliminateAllButFaction1();
		Assert.True(Faction(2).hasBeenDefeated && Faction(3).hasBeenDefeated);
		Assert.Contains(" has been eliminated.", Screen());
		Assert.False(GameManager.gameStarted);
		float time = GameTime.time;
		Wait(2f);

		string screen = Screen();
		Assert.Contains("Game Over/Result: Victory", screen);
		Assert.Contains("Game Over/Score: Score: " + Faction(1).CalculateScore().ToString("N0"), screen);
		Assert.Contains("Column 1/Ships Built: " + Faction(1).shipsCreated, screen);
		Assert.Contains("Column 2/Captured: " + (Faction(2).starsCaptured - 1), screen);
		Assert.Null(Find("Card List"));
		Assert.True(PlayerProfile.experience > exp);

		// The experience bar animates after a delay
		UIAnimateExp bar = Object.FindObjectOfType<UIAnimateExp>();
		Wait(2.5f);
		float v = bar.slider.value;
		Wait(0.3f);
		Assert.True(bar.slider.value > v);
		Wait(3f);
		Assert.Equal(PlayerProfile.GetProgressToNextLevel(PlayerProfile.experience), bar.slider.value);
		Assert.Equal(time, GameTime.time);
	}

	/// <summary>Factions 2 and 3 lose every star and ship; then a second of frames runs.</summary>
	void EliminateAllButFaction1 ()
	{
		for (int f = 2; f <= 3; ++f)
		{
			for (int i = 0; i < StarSystem.list.size; ++i)
			{
				StarSystem sys = StarSystem.list[i];
				if (sys.ownerFaction == Faction(f)) sys.SetOwner(null);
				sys.ModifyFleetSize(sys.GetFleet(Faction(f)), -1000, false, true);
			}
		}
		for (int i = Hyperspace.ships.size; i > 0; ) if (Hyperspace.ships[--i].faction != Faction(1)) Hyperspace.ships.RemoveAt(i);
		Wait(1f);
	}

	[Fact]
	public void AWinInTheFirstMinuteIsAVictoryAndCountsAsWon ()
	{
		Play("Small");
		Take();
		Wait(30f);
		EliminateAllButFaction1();
		Wait(2f);
		Assert.Contains("Game Over/Result: Victory", Screen());
		Assert.Equal(1, PlayerPrefs.GetInt("Won"));
		Assert.Equal(0, PlayerPrefs.GetInt("Lost"));
	}

	[Fact]
	public void ExitForfeitsThenQuits ()
	{
		Play("Small");
		Take();
		Wait(95f);

		// The player leads in stars, yet gives up: a defeat, counted as lost
		for (int i = 0; i < 9; ++i) StarSystem.list[i].SetOwner(Faction(1));
		Wait(1f);
		Assert.Same(Faction(1), GameFaction.winningFaction);
		Do("click Exit");
		Assert.True(Faction(1).hasBeenDefeated);
		Assert.Contains("Game Over/Result: Defeat", Screen());
		Assert.Equal(1, PlayerPrefs.GetInt("Lost"));
		Assert.Contains("Status Text: You have been eliminated!", Screen());
		Do("click Exit");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.False(EngineLoop.quitRequested);
		Do("click Exit");
		Assert.True(EngineLoop.quitRequested);
	}

	[Fact]
	public void PingInNetworkGameOnly ()
	{
		Play("Small");
		Take();
		Do("rclick Star 31");
		Assert.Null(Find("Ping(Clone)"));

		Play("Small", false, GameManager.gameTypeKey, "Multiplayer");
		Take();
		Do("rclick Star 31");
		Assert.Equal(Star("Star 31").position, Find("Ping(Clone)").transform.position);
		Assert.Null(Star("Star 31").owner.route);
	}

	[Fact]
	public void HudParts ()
	{
		Play("Small");
		Wait(1f);
		Assert.Contains("Version: v.160", Screen());
		Assert.Contains("Seed: 1234", Screen());
		Assert.Contains("FPS: 2", Screen());
		Do("click FPS");
		Assert.DoesNotContain("FPS:", Screen());
		Do("click FPS");
		Assert.Contains("FPS:", Screen());

		// The status line shows, hides after a while or on a click
		Take();
		Assert.Contains("Status Text: You now lead", Screen());
		Wait(5f);
		Assert.DoesNotContain("Status Text", Screen());
		UIStatus.Show("Hello", Color.white);
		Do("click Status");
		Assert.DoesNotContain("Status Text", Screen());

		// A button toggles the player list; the background camera sends no events; the listener follows the camera
		UIPlayerList pl = Object.FindObjectOfType<UIPlayerList>();
		Do("click Toggle Player List");
		Assert.False(pl.enabled);
		Do("click Toggle Player List");
		Assert.True(pl.enabled);
		Assert.Equal(0, Find("Background Camera").GetComponent<Camera>().eventMask);
		Wait(0.1f);
		Assert.True(Vector3.Distance(Camera.main.transform.position, Find("Game Audio").transform.position) < 0.001f);
	}
}
