// The start's scene builder: Unity scenes are not written, so each level's objects are created in code as the
// scene would hold them, with the inspector values set and blank placeholders for art and sound.

using System;
using System.IO;
using UnityEngine;
using TNet;

/// <summary>
/// Builds the levels Menu, Small, Medium and Large. Every object is built inactive, its fields set, then activated,
/// so that Awake sees the values as it would in a loaded scene.
/// </summary>

static public partial class LevelBuilder
{
	/// <summary>
	/// Network ids: factions 1..6, then stars 7..38, then the level's other networked objects.
	/// </summary>

	public const int starCount = 32;
	public const uint factionID = 1, starID = 7, galaxyID = 39, hyperspaceID = 40, managerID = 41, gameChatID = 42, lobbyID = 43;

	/// <summary>
	/// Layer of the UI objects (the UI camera's layer).
	/// </summary>

	public const int uiLayer = 8;

	static System.Collections.Generic.List<GameObject> mRoots = new System.Collections.Generic.List<GameObject>();
	static GameObject mPrefabs;
	static GameObject mUI;
	static Renderer mBackground;
	static GameManager mManager;
	static Material mMat;
	static AudioClip mClip;

	/// <summary>
	/// Register the builder with the engine stand-in, so that Application.LoadLevel (and joining a channel) builds levels.
	/// </summary>

	static public void Register () { EngineLoop.levelBuilder = Build; }

	/// <summary>
	/// Whether the level is one of the game levels.
	/// </summary>

	static public bool IsGameLevel (string level) { return level == "Small" || level == "Medium" || level == "Large"; }

	/// <summary>
	/// Build the named level's objects.
	/// </summary>

	static public void Build (string level)
	{
		if (level != "Menu" && !IsGameLevel(level))
		{
			Debug.LogError("Level '" + level + "' does not exist");
			return;
		}

		mRoots.Clear();
		mMat = new Material();
		mClip = new AudioClip();

		// Prefab templates live under an inactive holder: they never run, their instances do
		mPrefabs = new GameObject("Prefabs");
		mPrefabs.SetActive(false);

		Common();
		BuildGalaxy();
		if (level == "Menu") Menu();
		else Game();

		for (int i = 0; i < mRoots.Count; ++i) mRoots[i].SetActive(true);
		mRoots.Clear();
	}

	/// <summary>
	/// A new object (inactive if it is a root) with these components.
	/// </summary>

	static GameObject Make (string name, GameObject parent, params Type[] comps)
	{
		GameObject go = new GameObject(name);

		if (parent == null)
		{
			go.SetActive(false);
			mRoots.Add(go);
		}
		else
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		for (int i = 0; i < comps.Length; ++i) go.AddComponent(comps[i]);
		return go;
	}

	static T Add<T> (string name, GameObject parent) where T : Component { return Make(name, parent).AddComponent<T>(); }

	static GameObject Hidden (string name, GameObject parent, params Type[] comps)
	{
		GameObject go = Make(name, parent, comps);
		go.SetActive(false);
		return go;
	}

	static UILabel Label (string name, GameObject parent, string text)
	{
		UILabel lbl = Add<UILabel>(name, parent);
		lbl.text = text;
		return lbl;
	}

	static UISprite Sprite (string name, GameObject parent) { return Add<UISprite>(name, parent); }

	/// <summary>
	/// A button (with its collider and caption) that also has these components.
	/// </summary>

	static GameObject Button (string name, GameObject parent, string caption, params Type[] comps)
	{
		GameObject go = Make(name, parent, typeof(BoxCollider), typeof(UIButton));
		for (int i = 0; i < comps.Length; ++i) go.AddComponent(comps[i]);
		Label("Label", go, caption);
		return go;
	}

	/// <summary>
	/// A button that opens a window (none: goes back).
	/// </summary>

	static GameObject WindowButton (string name, GameObject parent, string caption, UIPanel window)
	{
		GameObject go = Button(name, parent, caption, typeof(UIWindow));
		go.GetComponent<UIWindow>().window = window;
		return go;
	}

	static UITextList TextList (string name, GameObject parent)
	{
		UITextList tl = Add<UITextList>(name, parent);
		tl.textLabel = Label("Text", tl.gameObject, "");
		return tl;
	}

	static UIInput InputField (string name, GameObject parent, GameObject receiver)
	{
		UIInput input = Make(name, parent, typeof(BoxCollider), typeof(UIInput)).GetComponent<UIInput>();
		input.eventReceiver = receiver;
		return input;
	}

	static GameObject Emitter (string name) { return Make(name, mPrefabs, typeof(ParticleSystem), typeof(OneShotEmitter)); }

	static TNObject Networked (GameObject go, uint id)
	{
		TNObject tno = go.AddComponent<TNObject>();
		tno.id = id;
		return tno;
	}

	/// <summary>
	/// Objects that every level holds: the kept singletons, prefabs, cameras and the UI root with the common HUD parts.
	/// </summary>

	static void Common ()
	{
		// The game manager wakes first: it reads the level's settings
		GameObject gm = Make("Game Manager", null);
		Networked(gm, managerID);
		mManager = gm.AddComponent<GameManager>();

		// Kept across levels: each of these destroys its own duplicate when it wakes
		Make("Game Audio", null, typeof(AudioListener), typeof(GameAudio));
		Make("Player Profile", null, typeof(PlayerProfile));
		Add<CardDeck>("Card Deck", null).dataSource = new TextAsset(File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Data", "Cards.txt")));
		Make("IAP", null, typeof(IAP));
		Make("Anti-Cheat", null, typeof(GenericAntiCheat));

		// Prefabs and sounds
		GamePrefabs gp = Add<GamePrefabs>("Game Prefabs", null);
		UIStarHUD hud = Add<UIStarHUD>("Star HUD", mPrefabs);
		hud.background = Sprite("Background", hud.gameObject);
		hud.label = Label("Ships", hud.gameObject, "");
		hud.playerName = Label("Player", hud.gameObject, "");
		gp.starHUD = hud.gameObject;
		gp.arrow = Make("Arrow", mPrefabs, typeof(Animation), typeof(Arrow));
		gp.shipEmitter = Make("Ship Emitter", mPrefabs, typeof(ParticleSystem));
		gp.takeoverParticles = Emitter("Takeover");
		gp.abilityParticles = Emitter("Ability");
		gp.pingParticles = Emitter("Ping");
		gp.redirectSound = gp.defendSound = gp.captureSound = gp.lostSound = gp.pingSound = gp.abilitySound =
			gp.notifySound = gp.transitionSound = gp.gameOver = mClip;

		// Cameras: the background one sends no events; the main one looks down on the galaxy and draws it
		GameObject bg = Make("Background Camera", null, typeof(Camera), typeof(EventMask));
		bg.GetComponent<Camera>().orthographicSize = 10f;
		mBackground = Add<Renderer>("Background", bg);

		GameObject cam = Make("Main Camera", null, typeof(Camera), typeof(UICamera), typeof(GameCamera),
			typeof(StarVisualizer), typeof(HyperspaceVisualizer), typeof(ShipVisualizer));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 20f, 0f);
		cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		cam.GetComponent<Camera>().orthographicSize = 10f;
		cam.GetComponent<Camera>().nearClipPlane = -100f;
		cam.GetComponent<GameCamera>().background = bg.GetComponent<Camera>();
		StarVisualizer sv = cam.GetComponent<StarVisualizer>();
		sv.starMaterial = sv.auraMaterial = sv.protectionMaterial = sv.highlightMaterial = sv.wormhole = sv.nebula =
			sv.ionCloud = sv.asteroidBelt = sv.comets = sv.vortex = sv.plasma = mMat;
		cam.GetComponent<HyperspaceVisualizer>().laneMaterial = mMat;
		cam.GetComponent<ShipVisualizer>().material = mMat;

		// UI root with its camera; the HUD root holds the stars' HUDs
		GameObject root = Make("UI Root", null, typeof(UIRoot));
		root.layer = uiLayer;
		mUI = Make("UI Camera", root, typeof(Camera), typeof(UICamera));
		Make("HUD", mUI, typeof(HUDRoot));

		UIStatus status = Add<UIStatus>("Status", mUI);
		status.gameObject.AddComponent<BoxCollider>();
		status.gameObject.AddComponent<UIHideStatus>();
		status.label = Label("Status Text", status.gameObject, "");

		UIMessageBox mb = Add<UIMessageBox>("Message Box", mUI);
		mb.window = Hidden("Message Window", mb.gameObject, typeof(UIPanel)).GetComponent<UIPanel>();
		mb.title = Label("Title", mb.window.gameObject, "");
		mb.text = Label("Text", mb.window.gameObject, "");
		WindowButton("Close Message", mb.window.gameObject, "OK", null);

		Tooltip();

		UIFPS fps = Make("FPS", mUI, typeof(BoxCollider), typeof(UIFPS)).GetComponent<UIFPS>();
		fps.lbl = fps.gameObject.AddComponent<UILabel>();
		Make("Version", mUI, typeof(UILabel), typeof(UIVersion));
	}

	/// <summary>
	/// Tooltip window pointing at a place in the galaxy.
	/// </summary>

	static void Tooltip ()
	{
		UIGameTooltip tt = Add<UIGameTooltip>("Tooltip", mUI);
		GameObject win = Make("Tooltip Window", tt.gameObject, typeof(Animation));
		tt.windowAnimation = win.GetComponent<Animation>();
		tt.panel = Make("Tooltip Panel", win).transform;
		GameObject p = tt.panel.gameObject;
		tt.titleLabel = Label("Tooltip Title", p, "");
		tt.textLabel = Label("Tooltip Text", p, "");
		tt.backTitle = Sprite("Title Background", p);
		tt.backBorder = Sprite("Close Tooltip", p);
		tt.backTiled = Sprite("Tiled Background", p);
		tt.arrowTL = Sprite("Arrow TL", p);
		tt.arrowTR = Sprite("Arrow TR", p);
		tt.arrowBL = Sprite("Arrow BL", p);
		tt.arrowBR = Sprite("Arrow BR", p);
		tt.topLeft = Make("Top Left", win).transform;
		tt.topRight = Make("Top Right", win).transform;
		tt.bottomLeft = Make("Bottom Left", win).transform;
		tt.bottomRight = Make("Bottom Right", win).transform;
	}

	/// <summary>
	/// The galaxy: its roots and background, the stars (as many as the largest map needs), six factions and hyperspace.
	/// </summary>

	static void BuildGalaxy ()
	{
		GameObject go = Make("Galaxy", null);
		Networked(go, galaxyID);
		Galaxy gx = go.AddComponent<Galaxy>();
		gx.starRoot = Make("Stars", go);
		gx.routeRoot = Make("Routes", go);
		gx.background = mBackground;
		gx.materials = new Material[] { mMat, new Material(), new Material(), new Material() };
		gx.chaos = 0.25f;

		for (int i = 1; i <= starCount; ++i)
		{
			GameObject s = Make("Star " + i, gx.starRoot);
			Networked(s, starID + (uint)i - 1);
			s.AddComponent<SphereCollider>();
			StarSystem sys = s.AddComponent<StarSystem>();
			sys.combatParticles = Add<ParticleSystem>("Combat", s);
			// Every fourth star has an anomaly
			if (i % 4 == 0) sys.anomaly = (StarSystem.Anomaly)(1 + (i / 4) % 7);
			s.AddComponent<StarHUD>();
		}

		Color[] colors = { new Color(1f, 0.2f, 0.2f), new Color(0.2f, 0.5f, 1f), new Color(0.2f, 1f, 0.2f),
			new Color(1f, 0.9f, 0.1f), new Color(0.8f, 0.3f, 1f), new Color(0.1f, 1f, 1f) };

		for (int i = 0; i < colors.Length; ++i)
		{
			GameObject f = Make("Faction " + (i + 1), null);
			Networked(f, factionID + (uint)i);
			f.AddComponent<GameFaction>().color = colors[i];
		}

		GameObject hs = Make("Hyperspace", null);
		Networked(hs, hyperspaceID);
		hs.AddComponent<Hyperspace>();
	}

	/// <summary>
	/// The first active object whose name or path ("UI Root/UI Camera/Exit") is this. Instances made from a list's
	/// prefab are found first by what they show: a faction choice by its faction's name, a card by its card's name,
	/// a channel list item as "Channel ID".
	/// </summary>

	static public GameObject Find (string name)
	{
		Transform[] all = UnityEngine.Object.FindObjectsOfType<Transform>();

		for (int pass = 0; pass < 2; ++pass)
		{
			for (int i = 0; i < all.Length; ++i)
			{
				GameObject go = all[i].gameObject;
				if (pass == 0 ? ItemName(go) == name : (go.name == name || Path(all[i]) == name)) return go;
			}
		}
		return null;
	}

	static string ItemName (GameObject go)
	{
		UIFactionChoice fc = go.GetComponent<UIFactionChoice>();
		if (fc != null && fc.faction != null) return fc.faction.name;
		UIGameCard gc = go.GetComponent<UIGameCard>();
		if (gc != null && gc.card != null) return gc.card.name;
		UICardSelection cs = go.GetComponent<UICardSelection>();
		if (cs != null && cs.card != null) return cs.card.name;
		UIChannelListItem ci = go.GetComponent<UIChannelListItem>();
		if (ci != null && ci.isValid) return "Channel " + ci.id;
		return null;
	}

	/// <summary>
	/// Path of the object from its root, names joined by '/'.
	/// </summary>

	static public string Path (Transform t)
	{
		string s = t.name;
		for (t = t.parent; t != null; t = t.parent) s = t.name + "/" + s;
		return s;
	}
}
