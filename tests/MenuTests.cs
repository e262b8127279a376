using System;
using CodeStage.AntiCheat.Detectors;
using TNet;
using UnityEngine;
using Xunit;

/// <summary>
/// The Menu level's features (background galaxy, deck, profile, upgrade and purchases, anti-cheat) through the start,
/// then the rules they rest on.
/// </summary>

public class MenuTests : GameTest
{
	public override void Dispose ()
	{
		UIVersion.marketplace = UIVersion.Marketplace.AndroidGoogle;
		ProfileServer.latestVersion = UIVersion.version;
		ProfileServer.fail = false;
		PlayerProfile.onSaveResult = null;
		base.Dispose();
	}

	/// <summary>Load the Menu with this stored experience (and ranked or not).</summary>
	void Menu (int exp, bool ranked = true)
	{
		PlayerPrefs.SetInt("X", exp);
		PlayerPrefs.SetInt("Ranked", ranked ? 1 : 0);
		Load("Menu");
	}

	/// <summary>Object found by name, then its children by name: "Choose Ability/Label".</summary>
	GameObject Obj (string path)
	{
		string[] names = path.Split('/');
		GameObject go = Find(names[0]);
		for (int i = 1; i < names.Length && go != null; ++i) go = go.transform.Find(names[i]).gameObject;
		return go;
	}

	string Text (string path) { return Obj(path).GetComponent<UILabel>().text; }

	bool Enabled (string path) { return Obj(path).GetComponent<UIButton>().isEnabled; }

	bool Shown (string path) { GameObject go = Obj(path); return go != null && go.activeInHierarchy; }

	[Fact]
	public void MenuGalaxyPlaysItselfWithAIOnlyAndSendsNothing ()
	{
		Load("Menu", GameManager.challengeKey, "Nightmare");
		Do("click Internet Lobby");
		Wait(0.5f);
		Do("join Alice");
		Wait(60f);

		int owned = 0;

		for (int i = 0; i < GameFaction.list.size; ++i)
		{
			Assert.False(GameFaction.list[i].isPlayerControlled);
			owned += GameFaction.list[i].ownedStars;
		}
		Assert.True(GameManager.isMenu && TNManager.isConnected);
		Assert.True(owned > GameFaction.list.size, "the AI factions take stars");
		Assert.Contains("hyperspace Faction", Screen());

		// A Nightmare AI purges another faction's ships from its star (as its UseCard plays Purge): still nothing reaches Alice
		StarSystem sys = null;
		for (int i = 0; sys == null; ++i) if (StarSystem.list[i].ownerFaction != null) sys = StarSystem.list[i];
		StarSystem.Fleet other = sys.GetFleet(GameFaction.list[sys.ownerFaction == GameFaction.list[0] ? 1 : 0]);
		sys.ModifyFleetSize(other, 30, false, false);
		sys.PlayCard(CardDeck.GetCard("Purge"), sys.ownerFaction, null, false);
		Assert.Equal(0, other.size);
		Assert.Equal(0, TNServer.sent.size);
		Assert.Equal(0, TNServer.savedCalls.size);
	}

	[Fact]
	public void DeckChoosesCardsWithinTheAbilityPoints ()
	{
		Menu(600000);
		Do("click Open Abilities");
		Wait(0.5f);
		Assert.Equal("Abilities: 0/6", Text("Ability Points"));

		Do("click Fleet");
		Assert.Equal("Fleet", Text("Info Title"));
		Assert.Contains("[77a0cc]90[-] [888888]second cooldown", Text("Info Text"));
		Do("click Fleet");
		Do("click Bribe");
		Do("click Choose Ability");
		Wait(0.2f);
		Assert.Equal("Abilities: 4/6", Text("Ability Points"));

		Do("click Anarchy");
		Do("click Anarchy");
		Wait(0.2f);
		Assert.Equal("Abilities: 6/6", Text("Ability Points"));
		Assert.Equal(Color.green, Find("Ability Points").GetComponent<UILabel>().color);

		// Nothing more fits: a locked card is described but cannot be chosen
		Do("click Recruits");
		Assert.Equal("Locked", Text("Choose Ability/Label"));
		Assert.False(Program.Execute("click Choose Ability"));
		Do("click Recruits");
		Assert.False(CardDeck.GetCard("Recruits").chosen);

		Do("click Fleet");
		Assert.Equal("Remove", Text("Choose Ability/Label"));
		Do("click Choose Ability");
		Wait(0.2f);
		Assert.Equal("Abilities: 3/6", Text("Ability Points"));
		Assert.True(Enabled("Done"));
		Do("click Done");
		Assert.False(Shown("Abilities Window"));
	}

	[Fact]
	public void ProfileShowsLevelChecksVersionAndExports ()
	{
		Menu(612345);
		Do("profile-server 170");
		Do("click Open Profile");
		Assert.Equal("13", Text("Profile/Level"));
		Assert.Equal("Lieutenant", Text("Profile/Rank"));
		Assert.Equal("612,345", Text("Profile/Experience"));
		Assert.Equal(PlayerProfile.GetProgressToNextLevel(612345), Find("Experience Bar").GetComponent<UISlider>().value);

		// Below the full version export opens the upgrade window; the version check answers meanwhile
		Do("click Export Profile");
		Wait(1f);
		Assert.Equal("Version 170 of the game is available. You have version 160.", Text("Message Window/Text"));
		Do("click Close Message");
		Assert.True(Shown("Upgrade Window"));
		Do("click Close Upgrade");

		// A later check reads a newer version without showing the message again
		ProfileServer.latestVersion = 171;
		PlayerProfile.instance.PerformServerCheck();
		Wait(1f);
		Assert.Equal(171, PlayerProfile.serverVersion);
		Assert.False(Shown("Message Window"));

		Unibiller.TestRecordPurchase(IAP.fullVersion);
		Do("click Export Profile");
		Wait(1f);
		Assert.Equal("1", Text("Profile ID"));
		Assert.StartsWith("Your profile has been exported.", Text("Export Info"));
		Assert.Equal(0, PlayerProfile.experience);

		// The service fails: the profile error shows and the button works again
		Do("click Close Export");
		ProfileServer.fail = true;
		Do("click Export Profile");
		Wait(1f);
		Assert.Equal("The profile could not be saved online. Please try again later.", Text("Message Window/Text"));
		Do("click Close Message");
		Assert.True(Enabled("Export Profile"));

		// No internet allowed: export says so, and the button is disabled when the profile shows again
		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		Do("click Export Profile");
		Assert.Equal("No Internet", Text("Message Window/Title"));
		Do("click Close Message");
		Do("click Close Profile");
		Do("click Open Profile");
		Assert.False(Enabled("Export Profile"));
	}

	[Fact]
	public void LargeCardsNeedTheUpgradeWhichBillingNeverSells ()
	{
		Menu(600000);
		Do("click Open Abilities");
		Wait(0.1f);
		Do("click Explosion");
		Assert.Contains("requires the full version", Text("Info Text"));
		Do("click Choose Ability");
		Assert.True(Shown("Upgrade Window"));
		Do("click Buy Full Version");
		Wait(1f);
		Assert.Equal(1, PlayerProfile.accessLevel);
		Assert.True(Shown("Upgrade Window"));
		Assert.False(Shown("Buy Extra Points/Label"));

		// Only the test's own recorded purchase raises the access level; the window goes back
		Unibiller.TestRecordPurchase(IAP.fullVersion);
		Assert.Equal(2, PlayerProfile.accessLevel);
		Assert.True(Shown("Abilities Window"));
		Do("click Explosion");
		Wait(0.2f);
		Assert.Equal("Abilities: 4/6", Text("Ability Points"));

		// Extra points: the button buys nothing, a recorded purchase adds 2
		Do("click Done");
		Do("click Open Abilities");
		Do("click Buy Extra Points");
		Assert.False(PlayerProfile.extraPoints);
		Unibiller.TestRecordPurchase(IAP.extraPoints);
		Wait(0.2f);
		Assert.Equal("Abilities: 4/8", Text("Ability Points"));
		Assert.False(Shown("Buy Extra Points/Label"));
		Do("click Fleet");
		Do("click Fleet");
		Do("click Bribe");
		Do("click Bribe");

		// A refund of the points leaves the deck past the limit: red, and Done is disabled
		Unibiller.TestRecordRefund(IAP.extraPoints);
		Wait(0.2f);
		Assert.Equal("Abilities: 8/6", Text("Ability Points"));
		Assert.Equal(Color.red, Find("Ability Points").GetComponent<UILabel>().color);
		Assert.False(Enabled("Done"));

		Unibiller.TestRecordRefund(IAP.fullVersion);
		Assert.Equal(1, PlayerProfile.accessLevel);
	}

	// Marketplaces that sell through the web page save the profile online first
	[Fact]
	public void UpgradeButtonOffGoogleSavesOnlineThenOpensThePage ()
	{
		UIVersion.marketplace = UIVersion.Marketplace.Direct;
		Menu(600000);
		Do("profile-server");
		UIUpgradeWindow.Show();
		Do("click Buy Full Version");
		Assert.False(Enabled("Buy Full Version"));
		Wait(1f);
		Assert.Contains("OpenURL: http://profile.example/up.php?id=1", log.ToString());
		Assert.Equal(1, PlayerProfile.uid);

		// It then polls the service (here reporting an older version, so no message), which never grants the full version
		ProfileServer.latestVersion = 159;
		Wait(3.5f);
		Assert.Equal(159, PlayerProfile.serverVersion);
		Assert.Equal(1, PlayerProfile.accessLevel);

		ProfileServer.fail = true;
		Do("click Close Upgrade");
		UIUpgradeWindow.Show();
		Do("click Buy Full Version");
		Wait(1f);
		Assert.Equal("Error", Text("Message Window/Title"));
		Do("click Close Message");
		Assert.True(Enabled("Buy Full Version"));

		// The save is answered with text that is no id (here the version page's): an error, and the stored id stays
		ProfileServer.fail = false;
		Environment.SetEnvironmentVariable("UNITY_WWW_BASE", Environment.GetEnvironmentVariable("UNITY_WWW_BASE") + "/v4.php?");
		Do("click Buy Full Version");
		Wait(1f);
		Assert.Equal("Error", Text("Message Window/Title"));
		Assert.Equal(1, PlayerProfile.uid);
		Assert.Equal(1, PlayerPrefs.GetInt("ID"));
	}

	[Fact]
	public void DetectedCheatQuitsTheApplication ()
	{
		Load("Menu");
		Wait(2f);
		Assert.False(EngineLoop.quitRequested);
		SpeedHackDetector.ReportSpeedHack();
		Assert.True(EngineLoop.quitRequested);

		EngineLoop.Reset();
		CardDeck.list.Clear();
		Load("Menu");
		ObscuredCheatingDetector.ReportTampering();
		Assert.True(EngineLoop.quitRequested);
	}

	[Fact]
	public void AbilityPointsFollowLevelRankedAndExtraPoints ()
	{
		Menu(0);
		int[] exp = { 0, 149999, 150000, 450000, 1500000, 1650000, PlayerProfile.maxExp + 1 };
		int[] points = { 2, 2, 3, 5, 12, 12, 12 };

		for (int i = 0; i < exp.Length; ++i)
		{
			PlayerProfile.Set("Guest", 0, 0, exp[i], 0, 0, 0, 0, 0, 1);
			Assert.Equal(points[i], PlayerProfile.abilityPoints);
		}

		PlayerProfile.Set("Guest", 0, 0, 150000, 0, 0, 0, 0, 0, 1);
		PlayerProfile.extraPoints = true;
		Assert.Equal(5, PlayerProfile.abilityPoints);
		PlayerProfile.ranked = false;
		Assert.Equal(14, PlayerProfile.abilityPoints);
	}

	[Fact]
	public void CardRequirementsAndTheDeckLimit ()
	{
		Menu(0, false);
		Assert.False(new Card { size = 1 }.meetsRequirements);
		Assert.True(new Card { size = 5, hasBeenUnlocked = true }.meetsRequirements);
		Assert.False(new Card { size = 6, hasBeenUnlocked = true }.meetsRequirements);

		// Unranked: 12 points; choose 12 in cards of size 3 or less
		Do("click Open Abilities");
		Wait(0.1f);
		string[] cards = { "Add", "Fleet", "Remove", "Anarchy", "Bribe" };

		for (int i = 0; i < cards.Length; ++i)
		{
			Do("click " + CardDeck.GetCard(cards[i]).name);
			Do("click Choose Ability");
		}
		Wait(0.2f);
		Assert.Equal("Abilities: 12/12", Text("Ability Points"));
		Assert.True(CardDeck.isValid);

		// Ranked at level 9: 5 points; larger cards need more points than their size
		PlayerProfile.Set("Guest", 0, 0, 450000, 0, 0, 0, 0, 0, 1);
		PlayerProfile.ranked = true;
		Wait(0.2f);
		Assert.Equal("Abilities: 12/5", Text("Ability Points"));
		Assert.False(Enabled("Done"));
		Assert.False(CardDeck.isValid);
		Assert.True(new Card { size = 2, hasBeenUnlocked = true }.meetsRequirements);
		Assert.True(new Card { size = 4, hasBeenUnlocked = true }.meetsRequirements);
		Assert.False(new Card { size = 5, hasBeenUnlocked = true }.meetsRequirements);

		PlayerProfile.Set("Guest", 0, 0, 0, 0, 0, 0, 0, 0, 1);
		Assert.True(new Card { size = 2, hasBeenUnlocked = true }.meetsRequirements);
		Assert.False(new Card { size = 3, hasBeenUnlocked = true }.meetsRequirements);
	}

	[Fact]
	public void AccessLevelFromStoredValueServerAndPurchases ()
	{
		// A purchase recorded before start-up is restored when the biller is ready
		Unibiller.TestRecordPurchase(IAP.extraPoints);
		PlayerPrefs.SetInt("AL", 0);
		Do("profile-server");
		Menu(0);
		Assert.True(PlayerProfile.extraPoints);
		Assert.Equal(UIVersion.version, PlayerPrefs.GetInt("Restore"));
		Assert.Equal(0, PlayerProfile.accessLevel);

		// The first read of the level asks the service, whose answer (access 1) leaves the stored level as it is
		Assert.False(PlayerProfile.hasLatestVersion);
		Wait(1f);
		Assert.True(PlayerProfile.hasLatestVersion);
		Assert.Equal(0, PlayerProfile.accessLevel);

		// On Google a profile's level follows the purchases, of which there are none
		PlayerProfile.Set("Guest", 0, 0, 0, 0, 0, 0, 0, 0, 2);
		Assert.Equal(1, PlayerProfile.accessLevel);
	}

	[Fact]
	public void ExperienceAwardsScaleDownWithLevel ()
	{
		Menu(0);
		PlayerProfile.AwardExperience(1000, 1, 0, 1, 0, 0);
		Assert.Equal(10000, PlayerProfile.experience);

		PlayerProfile.Set("Guest", 0, 0, 500000, 0, 0, 0, 0, 0, 1);
		PlayerProfile.AwardExperience(1000, 0, 1, 0, 0, 0);
		Assert.Equal(506625, PlayerProfile.experience);
		PlayerProfile.Set("Guest", 0, 0, 1000000, 0, 0, 0, 0, 0, 1);
		PlayerProfile.AwardExperience(1000, 0, 0, 0, 0, 0);
		Assert.Equal(1001000, PlayerProfile.experience);
		PlayerProfile.Set("Guest", 0, 0, PlayerProfile.maxExp - 10, 0, 0, 0, 0, 0, 1);
		PlayerProfile.AwardExperience(1000, 0, 0, 0, 0, 0);
		Assert.Equal(PlayerProfile.maxExp, PlayerProfile.experience);

		Assert.Equal(1, PlayerProfile.GetLevelByExp(49999));
		Assert.Equal(2, PlayerProfile.GetLevelByExp(PlayerProfile.expPerLevel));
		Assert.Equal(70, PlayerProfile.GetLevelByExp(PlayerProfile.maxExp + PlayerProfile.expPerLevel));
		Assert.Equal(0.5f, PlayerProfile.GetProgressToNextLevel(75000));
		Assert.Equal("Cadet", PlayerProfile.GetTitleByExp(249999));
		Assert.Equal("Ensign", PlayerProfile.GetTitleByExp(250000));
	}
}
