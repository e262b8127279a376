// The start's scene builder: the game levels' and the menu's own objects.

using UnityEngine;
using TNet;

static public partial class LevelBuilder
{
	/// <summary>
	/// The lobby's channel list item prefab of the loaded Menu level (the lobby's UIChannelList instantiates it).
	/// </summary>

	static public GameObject channelItemPrefab;

	/// <summary>
	/// Game levels: tutorial, faction choice, card list, clocks, seed, exit, players, chat, game over and summary.
	/// </summary>

	static void Game ()
	{
		// Roots made with no parent start inactive and join mRoots, so the tutorial wakes only
		// when Build activates every root after the whole level exists.
		Make("Tutorial", null, typeof(GameTutorial));

		// Parented under the UI camera, so Make copies the UI layer onto the list and every child
		// built beneath it.
		UIFactionList fl = Add<UIFactionList>("Faction List", mUI);
		fl.title = Label("Faction Title", fl.gameObject, "");
		fl.root = Make("Choices", fl.gameObject).transform;
		// Built under the inactive prefab holder, so this template never runs; only the list's
		// instances do, and Find matches those by their faction's name.
		UIFactionChoice fc = Make("Faction Choice", mPrefabs, typeof(BoxCollider), typeof(UIFactionChoice)).GetComponent<UIFactionChoice>();
		fc.background = Sprite("Background", fc.gameObject);
		fc.label = Label("Label", fc.gameObject, "");
		fl.itemPrefab = fc.gameObject;

		UIGameCardList cl = Add<UIGameCardList>("Card List", mUI);
		// The card's sprites and labels sit under the animated face object rather than the card
		// root, so the face's Animation moves them together.
		UIGameCard gc = Make("Game Card", mPrefabs, typeof(BoxCollider), typeof(UIGameCard)).GetComponent<UIGameCard>();
		GameObject face = Make("Card Face", gc.gameObject, typeof(Animation));
		gc.anim = face.GetComponent<Animation>();
		gc.background = Sprite("Background", face);
		gc.filledSprite = Sprite("Cooldown", face);
		gc.iconFront = Sprite("Icon Front", face);
		gc.iconBack = Sprite("Icon Back", face);
		gc.title = Label("Title", face, "");
		gc.info = Label("Info", face, "");
		gc.playerName = Label("Player", face, "");
		cl.cardPrefab = gc.gameObject;

		UIGameTime clock = Make("Game Time", mUI, typeof(UILabel), typeof(UIGameTime)).GetComponent<UIGameTime>();
		clock.label = clock.GetComponent<UILabel>();
		// Differs from the plain clock above only by its Animation, background sprite,
		// showRemaining and showThreshold settings.
		UIGameTime left = Make("Time Left", mUI, typeof(UILabel), typeof(Animation), typeof(UIGameTime)).GetComponent<UIGameTime>();
		left.label = left.GetComponent<UILabel>();
		left.background = Sprite("Time Left Background", left.gameObject);
		left.showRemaining = true;
		left.showThreshold = 300;

		Make("Seed", mUI, typeof(UILabel), typeof(UISeed));
		// Named "Exit" like the menu's exit button; Build makes only one of the two levels, so "UI
		// Root/UI Camera/Exit" names a single button either way.
		Button("Exit", mUI, "Forfeit", typeof(ExitButton));

		UIPlayerList pl = Make("Player List", mUI, typeof(UILabel), typeof(UIPlayerList)).GetComponent<UIPlayerList>();
		pl.label = pl.GetComponent<UILabel>();
		// Clicking this button toggles the player list, its target, through the Toggle action.
		UIButtonComponent bc = Button("Toggle Player List", mUI, "Players", typeof(UIButtonComponent)).GetComponent<UIButtonComponent>();
		bc.target = pl;
		bc.action = UIButtonComponent.Action.Toggle;

		// Chat of a network game (it removes itself offline)
		GameObject chat = Make("Game Chat", mUI);
		// A fixed network id, so every peer building this level gives the chat the same id.
		Networked(chat, gameChatID);
		UIGameChat gch = chat.AddComponent<UIGameChat>();
		gch.textList = TextList("Chat Lines", chat);
		// The chat object is its own event receiver, so submitted text reaches UIGameChat on the
		// same object.
		gch.input = InputField("Chat Input", chat, chat);

		// Game over panel, hiding the card list while shown; its progress panel animates the experience
		GameObject over = Hidden("Game Over", mUI, typeof(UIGameOver), typeof(SetActiveProperty));
		UIGameOver gameOver = over.GetComponent<UIGameOver>();
		gameOver.titleLabel = Label("Result", over, "");
		gameOver.scoreLabel = Label("Score", over, "");
		SetActiveProperty sap = over.GetComponent<SetActiveProperty>();
		sap.target = cl.gameObject;
		// While the game over panel is active, the card list is set inactive (activeState false).
		sap.activeState = false;

		GameObject prog = Hidden("Progress", over, typeof(UIPanel), typeof(TweenAlpha), typeof(UIAnimateExp));
		gameOver.progressPanel = prog.GetComponent<UIPanel>();
		TweenAlpha ta = prog.GetComponent<TweenAlpha>();
		ta.from = 0f;
		ta.to = 1f;
		ta.enabled = false;
		// The tween starts disabled; when its fade from 0 to 1 finishes, the delegate sends
		// "AnimateExp" to the progress object, which carries UIAnimateExp.
		EventDelegate.Add(ta.onFinished, delegate() { prog.SendMessage("AnimateExp"); }, false);
		ExpBar(prog.GetComponent<UIAnimateExp>());
		// mManager was set by Common, which Build always calls before Game, so the manager holds
		// this panel before anything wakes.
		mManager.gameOverPanel = over;

		// Summary: a title column and one column per faction, shown by its animation
		UISummaryScreen ss = Add<UISummaryScreen>("Summary", mUI);
		GameObject win = Hidden("Summary Window", ss.gameObject, typeof(Animation));
		ss.anim = win.GetComponent<Animation>();
		GameObject cols = Make("Columns", win, typeof(UISummaryOffset));
		string[] rows = { "Stars", "Captured", "Lost", "Most Stars", "Ships Built", "Ships Lost", "Most Ships" };

		// c runs from -1 to 5: the "Titles" column (column -1) shows the row names, and "Column 1"
		// to "Column 6" start blank, one per faction made in BuildGalaxy.
		for (int c = -1; c < 6; ++c)
		{
			UISummaryColumn col = Add<UISummaryColumn>(c < 0 ? "Titles" : "Column " + (c + 1), cols);
			col.column = c;
			col.labels = new UILabel[rows.Length];
			for (int r = 0; r < rows.Length; ++r) col.labels[r] = Label(rows[r], col.gameObject, c < 0 ? rows[r] : "");
		}
	}

	/// <summary>
	/// Level, title and experience of the profile, on the object of the UIAnimateExp.
	/// </summary>

	static void ExpBar (UIAnimateExp ae)
	{
		GameObject go = ae.gameObject;
		ae.slider = Add<UISlider>("Experience Bar", go);
		// The level label's object also holds the Animation that ae.anim plays.
		ae.label = Make("Level", go, typeof(UILabel), typeof(Animation)).GetComponent<UILabel>();
		ae.anim = ae.label.GetComponent<Animation>();
		ae.title = Label("Rank", go, "");
		ae.expLabel = Label("Experience", go, "");
	}

	/// <summary>
	/// Menu level: main menu, deck screen, profile, upgrade window, lobby and exit.
	/// </summary>

	static void Menu ()
	{
		// Not hidden, so the main menu is the first visible panel once the level is activated.
		GameObject main = Make("Main Menu", mUI, typeof(UIPanel));

		// Deck screen: three grids of cards, the add/remove button, points, info and extra points
		UIPanel deck = Hidden("Abilities Window", mUI, typeof(UIPanel)).GetComponent<UIPanel>();
		GameObject dg = deck.gameObject;
		// Hidden under the UI camera, the abilities window stays inactive until a window button
		// opens it.
		Add<UIWindowSelector>("Windows", mUI).abilities = deck;
		WindowButton("Open Abilities", main, "Abilities", deck);

		UICardSelection cs = Make("Card", mPrefabs, typeof(BoxCollider), typeof(Animation), typeof(UICardSelection)).GetComponent<UICardSelection>();
		cs.background = Sprite("Background", cs.gameObject);
		cs.icon = Sprite("Icon", cs.gameObject);
		cs.action = Sprite("Chosen", cs.gameObject);
		cs.nameLabel = Label("Name", cs.gameObject, "");
		cs.infoLabel = Label("Info", cs.gameObject, "");
		cs.sizeLabel = Label("Size", cs.gameObject, "");

		// The three grids share one card prefab; offsets 0, 6 and 12 with six cards each split
		// cards 0 to 17 among them, for example grid 3 holds 12 to 17.
		for (int g = 0; g < 3; ++g)
		{
			UICardDeck cd = Make("Cards " + (g + 1), dg, typeof(UIGrid), typeof(UICardDeck)).GetComponent<UICardDeck>();
			cd.cardPrefab = cs.gameObject;
			cd.startingOffset = g * 6;
			cd.maxCount = 6;
		}

		UICardLimit lim = Make("Ability Points", dg, typeof(UILabel), typeof(Animation), typeof(UICardLimit)).GetComponent<UICardLimit>();
		lim.label = lim.GetComponent<UILabel>();
		lim.prefix = true;
		// A window button with no window goes back, so Done closes the deck screen.
		lim.doneButton = WindowButton("Done", dg, "Done", null).GetComponent<UIButton>();
		UIAddRemoveAbility ar = Button("Choose Ability", dg, "", typeof(Animation), typeof(UIAddRemoveAbility)).GetComponent<UIAddRemoveAbility>();
		// Button always names its caption child "Label", which is how the label is found here; the
		// animation taken is the Ability Points object's.
		ar.label = ar.transform.Find("Label").GetComponent<UILabel>();
		ar.anim = lim.GetComponent<Animation>();
		UIInfo info = Add<UIInfo>("Info", dg);
		info.title = Label("Info Title", info.gameObject, "");
		info.text = Label("Info Text", info.gameObject, "");
		// Made with Make rather than Button, so this object has no UIButton, only its collider,
		// UIExtraButton and caption.
		Label("Label", Make("Buy Extra Points", dg, typeof(BoxCollider), typeof(UIExtraButton)), "+2 Points");

		// Profile: experience, export (needs internet) and the upgrade window
		UIPanel profile = Hidden("Profile Window", mUI, typeof(UIPanel)).GetComponent<UIPanel>();
		WindowButton("Open Profile", main, "Profile", profile);
		ExpBar(Add<UIAnimateExp>("Profile", profile.gameObject));
		UIPanel export = Hidden("Export Window", mUI, typeof(UIPanel), typeof(UIExportProfile)).GetComponent<UIPanel>();
		GameObject eb = WindowButton("Export Profile", profile.gameObject, "Export", export);
		// The export button needs internet; the export panel also keeps it, its own label and the
		// main menu panel.
		eb.AddComponent<UIWifiRequired>();
		UIExportProfile ep = export.GetComponent<UIExportProfile>();
		ep.mainMenu = main.GetComponent<UIPanel>();
		ep.label = Label("Profile ID", export.gameObject, "");
		ep.info = Label("Export Info", export.gameObject, "");
		ep.button = eb.GetComponent<UIButton>();
		WindowButton("Close Export", export.gameObject, "Back", null);
		WindowButton("Close Profile", profile.gameObject, "Back", null);

		UIUpgradeWindow uw = Add<UIUpgradeWindow>("Upgrade", mUI);
		uw.panel = Hidden("Upgrade Window", uw.gameObject, typeof(UIPanel)).GetComponent<UIPanel>();
		Button("Buy Full Version", uw.panel.gameObject, "Upgrade", typeof(UIUpgradeButton));
		WindowButton("Close Upgrade", uw.panel.gameObject, "Back", null);

		// Lobby: choose none, Internet or LAN; chat with players and game links; password window; disconnect
		GameObject lobby = Hidden("Lobby", mUI, typeof(UIPanel));
		Add<LobbyManagers>("Lobby Manager", mUI).lobby = lobby;
		string[] modes = { "Single Player", "Internet Lobby", "LAN Lobby" };
		for (int i = 0; i < modes.Length; ++i)
			Button(modes[i], main, modes[i], typeof(UIEnableLobby)).GetComponent<UIEnableLobby>().type = (UIEnableLobby.GameType)i;

		GameObject lc = Make("Lobby Chat", lobby);
		// Fixed network id for the lobby chat, matching on every peer that builds the menu.
		Networked(lc, lobbyID);
		LobbyChat chat = lc.AddComponent<LobbyChat>();
		chat.chatList = TextList("Lobby Lines", lc);
		chat.chatList.gameObject.AddComponent<BoxCollider>();
		chat.playerList = TextList("Lobby Players", lc);
		chat.input = InputField("Lobby Input", lc, lc);
		Button("Clear Input", lc, "Clear", typeof(UIResetInput)).GetComponent<UIResetInput>().input = chat.input;
		Button("Disconnect", lobby, "Disconnect", typeof(UIDisconnectOnClick));

		UIPasswordWindow pw = Add<UIPasswordWindow>("Password", mUI);
		pw.window = Hidden("Password Window", pw.gameObject, typeof(UIPanel)).GetComponent<UIPanel>();
		// The receiver is the password object, not its hidden window, so submitted text reaches
		// UIPasswordWindow.
		pw.input = InputField("Password Input", pw.window.gameObject, pw.gameObject);
		WindowButton("Close Password", pw.window.gameObject, "Back", null);

		UIChannelListItem item = Make("Channel", mPrefabs, typeof(BoxCollider), typeof(UIButton), typeof(UIChannelListItem)).GetComponent<UIChannelListItem>();
		item.infoLabel = Label("Host", item.gameObject, "");
		item.playerLabel = Label("Players", item.gameObject, "");
		item.mapLabel = Label("Map", item.gameObject, "");
		// Reassigned on every Menu build; Find names this prefab's instances "Channel ID" by their
		// channel id.
		channelItemPrefab = item.gameObject;
		Add<UIChannelList>("Channels", lobby).itemPrefab = channelItemPrefab;

		Button("Exit", main, "Exit", typeof(ExitButton));
	}
}
