// The host's layouts: what the Unity player would load from its scenes and Resources. Engine scenes
// are not written as engine files; each scene is built here, on the Unity stand-in, with only the
// objects the scripts look up by name or path, the components and inspector values they read, and
// blank placeholder sprites and clips. Tests may reuse them: Layouts.RegisterAll ().
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static builders for the host's prefabs and scenes. RegisterAll hands method groups and lambdas
/// to UnityHost without calling them, so an object tree is built each time the host calls a
/// builder, not at registration.
/// </summary>
public static class Layouts {
	// The match map is MapSize x MapSize around the origin (ScriptShare's path grid, the spawners);
	// it covers SpawnWall's walls at -40 to 40.
	public const int MapSize = 100;
	// matchTypeNbrPlayer: battle 5, arena 20 (so the arena keeps 10 players), friends 2.
	public static readonly byte[] MatchTypeNbrPlayer = { 5, 20, 2 };
	// The number of bottles spawnEat lays out.
	public const int Bottles = 40;

	// Registers the Resources prefabs and the scenes "menu", "ffa" and "last man standing".
	public static void RegisterAll () {
		// The project's 2D physics setting: a ray doesn't hit the collider it starts in, so
		// BombItem and Ia see past their own colliders.
		Physics2D.queriesStartInColliders = false;
		// Player, Bottle and the other builders are passed as method groups and are not invoked
		// here. Each later call of one builds a new object tree.
		UnityHost.RegisterPrefab ("player", Player);
		UnityHost.RegisterPrefab ("eat", Bottle);
		UnityHost.RegisterPrefab ("droppableItem", DroppableItem);
		UnityHost.RegisterPrefab ("bomb", Bomb);
		// A lambda wraps Wall because Wall takes a name, position and size, while the registration
		// takes a builder with no arguments. The prefab is a 1 x 6 wall at the origin.
		UnityHost.RegisterPrefab ("wall", () => Wall ("wall", Vector2.zero, new Vector2 (1, 6)));
		// SpawnDecor's eight kinds of decor (it lays more of the third, fourth and eighth).
		for (int i = 0; i < 8; i++)
			UnityHost.RegisterPrefab ("decor" + i, () => SpriteObj ("decor", null));
		// The bool chooses Boom (true) or Boom2 (false). Effect itself checks the name, so only
		// "explosion" also gets the trigger collider and ExplodeBomb.
		UnityHost.RegisterPrefab ("explosion", () => Effect ("explosion", true));
		UnityHost.RegisterPrefab ("explosionBottle", () => Effect ("explosionBottle", false));
		UnityHost.RegisterPrefab ("dieEffect", () => Effect ("dieEffect", true));
		UnityHost.RegisterPrefab ("healEffect", () => Effect ("healEffect", true));
		UnityHost.RegisterPrefab ("hitEffect", () => Effect ("hitEffect", false));
		UnityHost.RegisterPrefab ("shopItem", ShopItem);
		// Picture returns the Image component, so .gameObject is what gets registered: a bare UI
		// object with a blank sprite.
		UnityHost.RegisterPrefab ("bullet", () => Picture ("bullet", null).gameObject);
		UnityHost.RegisterScene ("menu", Menu);
		// Both match scenes use one builder. The number becomes ScriptShare.typeGame and decides
		// whether the leaderboard (1) or the lives panel (0) starts active.
		UnityHost.RegisterScene ("ffa", () => Match (1));
		UnityHost.RegisterScene ("last man standing", () => Match (0));
	}

	// ---------------------------------------------------------------- helpers

	static GameObject Obj (string name, Transform parent = null, bool active = true) {
		// Without a parent the object sits at the scene root, where GameObject.Find can reach it
		// by name.
		GameObject go = new GameObject (name);
		// With false, SetParent keeps the new object's local position, rotation and scale as they
		// are, instead of recomputing them to hold its world pose.
		if (parent != null)
			go.transform.SetParent (parent, false);
		// Deactivation comes after parenting. The object's own activeSelf is then false, which is
		// what Program tests on panels such as "start", "dead" and "panelend".
		if (!active)
			go.SetActive (false);
		return go;
	}

	static Text Label (string name, Transform parent, string text = "", bool active = true) {
		// The text defaults to "", the same value the inspector gives a public string.
		Text t = Obj (name, parent, active).AddComponent<Text> ();
		t.text = text;
		return t;
	}

	static Image Picture (string name, Transform parent, bool active = true) {
		Image i = Obj (name, parent, active).AddComponent<Image> ();
		// Each Image gets its own blank Sprite, so its .sprite is never null.
		i.sprite = new Sprite ();
		return i;
	}

	static Button Press (string name, Transform parent, bool active = true) {
		// A button is an Image plus a Button on one object, so every button here also carries a
		// blank sprite.
		Image i = Picture (name, parent, active);
		return i.gameObject.AddComponent<Button> ();
	}

	/// <summary>
	/// Returns n separate blank sprites. With n = 5 this is one skin's set in Persistent; with 8 it
	/// is a bottle's list.
	/// </summary>
	static Sprite[] Sprites (int n) {
		Sprite[] s = new Sprite[n];
		for (int i = 0; i < n; i++)
			s[i] = new Sprite ();
		return s;
	}

	static T Prefab<T> (string name) where T : Component {
		// The names are the ones RegisterAll registers, so the scene builders that call this
		// depend on RegisterAll having run. If Load yields nothing that is a GameObject, go is
		// null and the next line throws.
		GameObject go = Resources.Load (name) as GameObject;
		return go.GetComponent<T> ();
	}

	static Transform Prefab (string name) {
		// Most prefab fields in the scenes take a Transform, and every GameObject has one.
		return Prefab<Transform> (name);
	}

	static GameObject SpriteObj (string name, Transform parent, bool active = true) {
		// A world-space sprite (SpriteRenderer) for objects on the map, as opposed to the UI
		// Images made by Picture.
		GameObject go = Obj (name, parent, active);
		go.AddComponent<SpriteRenderer> ().sprite = new Sprite ();
		return go;
	}

	static T Trigger<T> (GameObject go) where T : Collider2D {
		T c = go.AddComponent<T> ();
		// A trigger collider reports overlaps without blocking movement. The solid colliders
		// elsewhere (player body, bomb, walls) are left as they are.
		c.isTrigger = true;
		return c;
	}

	// ---------------------------------------------------------------- kept objects

	// "persistantGameObject": PlayerInfo, Stats, Quest, ContainSprites (17 skins of 5 sprites) and
	// PlayFabManager, kept by DontDestroyOnLoad once created.
	public static GameObject Persistent () {
		// Menu and Program both find this object by this exact name.
		GameObject p = Obj ("persistantGameObject");
		// PlayFabManager first: its sceneLoaded handler finds the menu's network manager and pseudo
		// panel before PlayerInfo's handler goes on to use them.
		p.AddComponent<PlayFabManager> ().PlayFabId = "";
		// Unity's inspector gives public strings "" (never null).
		PlayerInfo info = p.AddComponent<PlayerInfo> ();
		info.PlayFabId = "";
		info.pseudo = "";
		info.skinChoose = "";
		p.AddComponent<Stats> ().PlayFabId = "";
		p.AddComponent<Quest> ();
		ContainSprites cs = p.AddComponent<ContainSprites> ();
		// ContainSprites has a public field per skin, from spriteList0 to spriteList16, filled
		// here by reflection. A name that doesn't exist makes GetField return null and the
		// SetValue call throw.
		for (int i = 0; i < 17; i++)
			typeof (ContainSprites).GetField ("spriteList" + i).SetValue (cs, Sprites (5));
		return p;
	}

	// ---------------------------------------------------------------- menu

	static void Menu () {
		// The kept object is built only when none exists. On the menu's second load, after a
		// match, the existing one is reused and no duplicate is created.
		if (GameObject.Find ("persistantGameObject") == null)
			Persistent ();

		GameObject cam = Obj ("Main Camera");
		cam.tag = "MainCamera";
		// z = -10 puts the camera in front of the sprites, which sit at z = 0.
		cam.transform.position = new Vector3 (0, 0, -10);
		cam.AddComponent<Camera> ();
		cam.AddComponent<Fading> ();

		// loadingPage/loadingBack: PlayerInfo's loading bar, MyNetworkManager's loading text
		GameObject loadingPage = Obj ("loadingPage");
		loadingPage.AddComponent<GUIAnimFREE> ();
		Transform loadingBack = Obj ("loadingBack", loadingPage.transform).transform;
		// This Text is passed on to MenuNetwork as the network manager's loading text.
		Text loading = Label ("Loading", loadingBack, "Loading");
		Label ("pourcentage", loadingBack, "0%");
		Picture ("loadingFront", loadingBack);

		// Menu/menuPlay: the main menu; the Menu object is the network manager's control panel
		GameObject menu = Obj ("Menu");
		menu.AddComponent<GUIAnimFREE> ();
		Transform menuPlay = Obj ("menuPlay", menu.transform).transform;
		Transform valueGold = Obj ("valueGold", menuPlay).transform;
		Label ("value", valueGold, "0");
		Picture ("coin", valueGold).gameObject.AddComponent<Rotate> ();

		// The shop is built before MenuQuest because the quest's chest button is wired to
		// shop.getReward.
		Shop shop = MenuShop (menuPlay);
		GameObject stats = MenuStats (menuPlay);
		MenuTopBar (menuPlay);
		MenuQuest (menuPlay, shop);
		Button shopButton = Press ("shopButton", menuPlay);
		Button statsButton = Press ("statsButton", menuPlay);

		// playButton: the arena, battleButton: the battle; the settings panel swaps with playButton.
		Transform playBanner = Obj ("playBanner", menuPlay).transform;
		Button play = Press ("playButton", playBanner);
		Button battle = Press ("battleButton", playBanner);
		Button settingsButton = Press ("settingsButton", playBanner);
		// The settings panel starts hidden. settingsButton's listener below toggles it.
		Transform settings = Obj ("settings", playBanner, false).transform;
		// The Scrollbar's value is passed as a float to SettingsInGame.changeVolume through the
		// listener added below.
		Scrollbar sounds = Obj ("sounds", settings).AddComponent<Scrollbar> ();
		Label ("valueSound", settings, "sound : 0%");
		Button exitApp = Press ("exit", settings);

		// The purchase panel starts hidden and is handed to the shop as purchasePanel.
		Transform purchase = Obj ("Purchase", menuPlay, false).transform;
		// These names repeat the loading page's "loadingBack", "loadingFront" and "pourcentage".
		// Only the parent "loadingPurchase" tells them apart, so a search by name alone could hit
		// either set.
		Transform purchaseBack = Obj ("loadingBack", Obj ("loadingPurchase", purchase).transform).transform;
		Picture ("loadingFront", purchaseBack);
		Label ("pourcentage", purchaseBack, "0%");
		shop.purchasePanel = purchase;

		GameObject ui = Obj ("menuUI");
		GestionMenuUI gestion = ui.AddComponent<GestionMenuUI> ();
		gestion.shop = shop.gameObject;
		gestion.stat = stats;
		SettingsInGame settingsInGame = ui.AddComponent<SettingsInGame> ();
		// The buttons and scrollbar are wired only now because their targets, GestionMenuUI and
		// SettingsInGame, exist only from here on.
		sounds.onValueChanged.AddListener (settingsInGame.changeVolume);
		shopButton.onClick.AddListener (gestion.buttonShopClick);
		statsButton.onClick.AddListener (gestion.hideShowMenuStats);
		settingsButton.onClick.AddListener (settingsInGame.activeUnactiveSettings);
		exitApp.onClick.AddListener (settingsInGame.exitApp);

		// pseudoChoose: shown by PlayerInfo.menuAction when the account has no pseudo yet
		GameObject pseudoChoose = Obj ("pseudoChoose", menu.transform, false);
		pseudoChoose.AddComponent<GUIAnimFREE> ();
		GameObject input = Obj ("InputField", pseudoChoose.transform);
		InputField field = input.AddComponent<InputField> ();
		// Both components sit on one object. onEndEdit passes the typed text to SetPlayerName,
		// which Program triggers by invoking onEndEdit itself.
		PlayerNameInputField nameField = input.AddComponent<PlayerNameInputField> ();
		nameField.loadingEnsemble = loadingBack;
		field.onEndEdit.AddListener (nameField.SetPlayerName);

		// The Menu object becomes the manager's control panel. Program's InLobby tests its
		// activeSelf and its GUIAnimFREE.
		MyNetworkManager nm = MenuNetwork (menu, loadingPage.transform, loading);
		// Lambdas are needed because Connect takes an argument: 1 for the arena and 0 for the
		// battle, the same numbers Match uses for typeGame.
		play.onClick.AddListener (() => nm.Connect (1));
		battle.onClick.AddListener (() => nm.Connect (0));

		// The in-game log viewer: ReporterGUI hands OnGUI to the Reporter beside it.
		GameObject reporter = Obj ("Reporter");
		reporter.AddComponent<Reporter> ();
		reporter.AddComponent<ReporterGUI> ();
	}

	static Shop MenuShop (Transform menuPlay) {
		// The shop starts hidden and is given to GestionMenuUI as gestion.shop.
		GameObject go = Obj ("Shop", menuPlay, false);
		go.AddComponent<GUIAnimFREE> ();
		Shop shop = go.AddComponent<Shop> ();
		// Items belong in Content, inside Scroll View/Viewport. The ToggleGroup there groups the
		// Toggles of the item template.
		Transform content = Obj ("Content", Obj ("Viewport", Obj ("Scroll View", go.transform).transform).transform).transform;
		content.gameObject.AddComponent<ToggleGroup> ();
		// arrowLeft starts hidden and arrowRight shown.
		Obj ("arrowLeft", go.transform, false);
		Obj ("arrowRight", go.transform);
		shop.content = content;
		// This lookup needs "shopItem" registered before the menu scene is built.
		shop.item = Prefab ("shopItem");
		shop.frameAnim = 10;
		return shop;
	}

	// The shop's item template: Text, Image, purchaseWithGold (Text, Button), Toggle (hidden).
	static GameObject ShopItem () {
		GameObject item = Obj ("shopItem");
		item.AddComponent<RectTransform> ();
		Label ("Text", item.transform);
		Picture ("Image", item.transform);
		Button gold = Press ("purchaseWithGold", item.transform);
		// There are two children named "Text": one directly under the item and one under
		// purchaseWithGold. Transform.Find with a plain name searches direct children only, so the
		// item's Find("Text") gets the first.
		Label ("Text", gold.transform);
		Obj ("Toggle", item.transform, false).AddComponent<Toggle> ();
		return item;
	}

	static GameObject MenuStats (Transform menuPlay) {
		GameObject stats = Obj ("stats", menuPlay, false);
		stats.AddComponent<GUIAnimFREE> ();
		// All five bundles are named "statsBundle", so only their child order tells them apart.
		for (int i = 0; i < 5; i++) {
			Transform bundle = Obj ("statsBundle", stats.transform).transform;
			Label ("value", bundle);
			Label ("key", bundle);
		}
		Transform rows = Obj ("leaderboardPlayer", Obj ("panelScore", Obj ("leaderboard", stats.transform).transform).transform).transform;
		for (int i = 0; i < 5; i++) {
			// Rows are named player1 to player5 under panelScore/leaderboardPlayer.
			Transform row = Obj ("player" + (i + 1), rows).transform;
			Label ("position", row);
			Label ("playerName", row);
			Label ("score", row);
		}
		return stats;
	}

	static void MenuTopBar (Transform menuPlay) {
		Transform topBar = Obj ("topBar", menuPlay).transform;
		Transform panelLeft = Obj ("panelLeft", topBar).transform;
		Label ("pseudo", panelLeft);
		// There are two "rank" objects: one under panelLeft, which ShowMenu reads, and one
		// directly under topBar.
		Label ("value", Obj ("rank", panelLeft).transform);
		Transform back = Obj ("loadingBack", panelLeft).transform;
		Label ("value", back);
		Picture ("loadingFront", back);
		Label ("value", Obj ("rank", topBar).transform);
	}

	static void MenuQuest (Transform menuPlay, Shop shop) {
		GameObject quest = Obj ("quest", Obj ("panelQuest", menuPlay).transform);
		// Panel starts hidden, yet ShowMenu still reads its "info" text, since reading a Text does
		// not depend on visibility.
		GameObject panel = Obj ("Panel", quest.transform, false);
		panel.AddComponent<GUIAnimFREE> ();
		Label ("info", panel.transform);
		Label ("titre", quest.transform);
		Label ("value", quest.transform);
		Label ("value", Obj ("gold", quest.transform).transform);
		// The chest starts hidden, and its click goes to shop.getReward.
		Press ("chest", quest.transform, false).onClick.AddListener (shop.getReward);
		QuestObject qo = quest.AddComponent<QuestObject> ();
		// QuestObject gets an AudioSource on the same object and a blank clip.
		qo.source = quest.AddComponent<AudioSource> ();
		qo.questButtonPaper = new AudioClip ();
	}

	// The network manager (MyNetworkManager, disabled until PlayerInfo.menuAction) with its panels.
	static MyNetworkManager MenuNetwork (GameObject controlPanel, Transform loadingPage, Text loading) {
		// The lobby panel is created at the scene root and inactive. Program reads it only in the
		// battle, while it is active.
		GameObject lobby = Obj ("panelBattleLobby", null, false);
		lobby.AddComponent<GUIAnimFREE> ();
		lobby.AddComponent<BoxCollider2D> ().size = new Vector2 (20, 20);
		lobby.AddComponent<BulletEffectOnPanel> ().bulletPrefab = Prefab ("bullet");
		Transform slots = Obj ("panelPlayer", lobby.transform).transform;
		// Each of the slots slot1 to slot5 has a hidden picture and name and a visible
		// "waiting..." label. LobbySlots shows a name only when its playerName object is active.
		for (int i = 0; i < 5; i++) {
			Transform slot = Obj ("slot" + (i + 1), slots).transform;
			Picture ("imagePlayer", slot, false);
			Label ("playerName", slot, "", false);
			Label ("waiting", slot, "waiting...");
		}
		Button exit = Press ("exit", lobby.transform);

		GameObject facebook = Obj ("facebookPanel", null, false);
		facebook.AddComponent<GUIAnimFREE> ();
		Transform friends = Obj ("panelPlayer", facebook.transform).transform;
		// Two friend toggles. Each value change calls activeUnactivePlayButton, and the new bool
		// is ignored.
		Toggle[] toggles = new Toggle[2];
		for (int i = 0; i < toggles.Length; i++)
			toggles[i] = Obj ("Toggle", Obj ("friend" + (i + 1), friends).transform).AddComponent<Toggle> ();
		// SubmitButton starts hidden.
		Press ("SubmitButton", facebook.transform, false);

		GameObject go = Obj ("myNetworkManager");
		go.AddComponent<PhotonView> ();
		MyNetworkManager nm = go.AddComponent<MyNetworkManager> ();
		nm.enabled = false;
		// The clone gives each manager its own array, so writes to it leave the shared
		// MatchTypeNbrPlayer unchanged for the next menu load.
		nm.matchTypeNbrPlayer = (byte[])MatchTypeNbrPlayer.Clone ();
		nm.controlPanel = controlPanel;
		nm.loadingPage = loadingPage;
		nm.loading = loading;
		// Both messages sit at the root and start hidden.
		nm.messageInternetFail = Label ("messageInternetFail", null, "No internet connection", false);
		nm.messageJoiningRoom = Label ("messageJoiningRoom", null, "", false);
		nm.panelBattleLobby = lobby;
		nm.facebookPanel = facebook.transform;
		exit.onClick.AddListener (nm.Cancel);
		foreach (Toggle t in toggles)
			t.onValueChanged.AddListener (on => nm.activeUnactivePlayButton ());
		return nm;
	}

	// ---------------------------------------------------------------- match

	// "ffa" (typeGame 1, the arena) and "last man standing" (typeGame 0, the battle).
	static void Match (int typeGame) {
		// The same camera setup as the menu, plus a Camera2DFollow that starts disabled.
		GameObject cam = Obj ("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3 (0, 0, -10);
		cam.AddComponent<Camera> ();
		cam.AddComponent<UnityStandardAssets._2D.Camera2DFollow> ().enabled = false;
		cam.AddComponent<Fading> ();

		Obj ("HUDText").AddComponent<bl_HUDText> ();

		Transform canvas = Obj ("Canvas").transform;
		Text playerLeft = Label ("playerLeft", canvas);
		Text fps = Label ("fps", canvas);
		// HUDFPS is given the fps label on its own object to write to.
		fps.gameObject.AddComponent<HUDFPS> ().t = fps;
		Button title = Press ("title", canvas);
		// TitleTest is added to the title button, and its buttontest becomes the click handler.
		title.onClick.AddListener (title.gameObject.AddComponent<TitleTest> ().buttontest);
		// The leaderboard starts active only in the arena. Its six rows, row1 to row6, are what
		// Program's Report reads.
		Transform board = Obj ("leaderboard", canvas, typeGame == 1).transform;
		for (int i = 0; i < 6; i++)
			Label ("row" + (i + 1), board);
		MatchPanelEnd (canvas);
		// The opposite condition to the leaderboard's, so exactly one of the two panels starts
		// active.
		MatchLives (canvas, typeGame != 1);
		// The shoot button sits under an inactive parent, so its activeInHierarchy stays false
		// until the parent is shown. Program checks exactly that before tapping.
		Button shoot = Press ("Button Shoot", Obj ("Button Shoot back android", canvas, false).transform);
		Obj ("itemNav", canvas);
		Transform items = Obj ("itemAndroid", canvas, false).transform;
		// item1 to item3, each holding a child named "Button".
		for (int i = 1; i <= 3; i++)
			Press ("Button", Obj ("item" + i, items).transform);
		Obj ("Joystick", canvas, false);
		// Both "dead" and "start" hold a "startinTime" label. Program reads the label of whichever
		// panel is active.
		Label ("startinTime", Obj ("dead", canvas, false).transform);
		Transform start = Obj ("start", canvas, false).transform;
		Label ("startinTime", start);
		Obj ("tipsNav", start);
		Transform menuExit = Obj ("menuExit", canvas, false).transform;
		Button concede = Press ("concede", menuExit);
		Button cancel = Press ("cancel", menuExit);

		GameObject script = Obj ("script");
		script.AddComponent<PhotonView> ();
		ScriptShare share = script.AddComponent<ScriptShare> ();
		share.typeGame = typeGame;
		share.mapSize = MapSize;
		share.leaderboard = board;
		share.menuExit = menuExit;
		share.camTransform = cam.transform;
		share.playerLeft = playerLeft;
		// Each of these names must be registered. "eat" is looked up twice, for ScriptShare and
		// for SpawnEat.
		share.bombItem = Prefab ("bomb");
		share.eatSpawnTransform = Prefab ("eat");
		share.explosion = Prefab ("explosion");
		share.explosionBottle = Prefab ("explosionBottle");
		share.dieEffect = Prefab ("dieEffect");
		share.healEffect = Prefab ("healEffect");
		share.hitEffect = Prefab ("hitEffect");
		UiPlayer ui = script.AddComponent<UiPlayer> ();
		shoot.onClick.AddListener (ui.shoot);
		concede.onClick.AddListener (share.concede);
		cancel.onClick.AddListener (share.cancelMenuExit);
		// The lookup must come after MatchPanelEnd, which builds panelend and its buttonMenu.
		canvas.Find ("panelend").Find ("buttonMenu").GetComponent<Button> ().onClick.AddListener (() => share.exitGame ());

		GameObject maleName = Obj ("maleName");
		// maleName keeps NameGenerator's defaults. Only the female generator gets its own
		// lastSyllables.
		maleName.AddComponent<Lexic.NameGenerator> ();
		GameObject femaleName = Obj ("femaleName");
		Lexic.NameGenerator female = femaleName.AddComponent<Lexic.NameGenerator> ();
		female.lastSyllables = new string[] { "a", "ia", "na", "lia", "ette", "ine", "elle", "ra" };

		GameObject spawnPlayer = Obj ("spawnPlayer");
		spawnPlayer.AddComponent<PhotonView> ();
		SpawnPlayer sp = spawnPlayer.AddComponent<SpawnPlayer> ();
		sp.mapSize = MapSize;
		sp.playerTransform = Prefab ("player");
		sp.maleName = maleName;
		sp.femaleName = femaleName;

		GameObject spawnEat = Obj ("spawnEat");
		spawnEat.AddComponent<PhotonView> ();
		SpawnEat se = spawnEat.AddComponent<SpawnEat> ();
		se.mapSize = MapSize;
		se.maxItem = 10;
		// Both limits are the same 40 bottles.
		se.nbrMax = Bottles;
		se.nbrMaxInGame = Bottles;
		se.eatSpawnTransform = Prefab ("eat");
		// Program looks for bottles among the children of this object.
		share.eatSpawnParent = spawnEat.transform;

		SpawnDecor sd = Obj ("spawnDecor").AddComponent<SpawnDecor> ();
		sd.mapSize = MapSize;
		// Eight prefabs, decor0 to decor7, the same names RegisterAll's loop registers.
		sd.decor = new Transform[8];
		for (int i = 0; i < 8; i++)
			sd.decor[i] = Prefab ("decor" + i);
		sd.nbrMinDecor = 1;
		sd.nbrMaxDecor = 3;
		SpawnWall sw = Obj ("spawnWall").AddComponent<SpawnWall> ();
		sw.wallSpawnTransform = Prefab ("wall");
		sw.nbr = 5;

		Obj ("projectiles");

		// size becomes the scale, so wall1 is 1 wide and 6 high, centred at (-8, 5).
		Wall ("wall1", new Vector2 (-8, 5), new Vector2 (1, 6));
		Wall ("wall2", new Vector2 (9, -4), new Vector2 (6, 1));
		Wall ("wall3", new Vector2 (-15, -12), new Vector2 (1, 8));
		Wall ("wall4", new Vector2 (16, 14), new Vector2 (8, 1));
		GameObject cactus = SpriteObj ("cactus", null);
		cactus.transform.position = new Vector3 (4, 9, 0);
		cactus.AddComponent<CircleCollider2D> ().radius = 0.5f;
		// The cactus sits at (4, 9) with a solid circle collider of radius 0.5.
		cactus.AddComponent<Cactus> ().frameRateNbrMax = 20;
	}

	/// <summary>
	/// One builder serves both the wall prefab and the four fixed walls of the match.
	/// </summary>
	static GameObject Wall (string name, Vector2 position, Vector2 size) {
		GameObject wall = SpriteObj (name, null);
		wall.tag = "wall";
		wall.transform.position = position;
		wall.transform.localScale = new Vector3 (size.x, size.y, 1);
		// ScriptShare gives each wall a PerformanceObject, which switches a polygon (else circle) collider.
		wall.AddComponent<PolygonCollider2D> ();
		wall.AddComponent<Wall> ();
		return wall;
	}

	static void MatchPanelEnd (Transform canvas) {
		Transform end = Obj ("panelend", canvas, false).transform;
		// "place" is a child of the victoryDefeat label, which is why Program reads
		// victoryDefeat/place.
		Label ("place", Label ("victoryDefeat", end, "Victory !").transform);
		Label ("value", Obj ("rank", end).transform);
		Transform back = Obj ("loadingBack", end).transform;
		Label ("pointValue", back);
		Picture ("loadingFront", back);
		Label ("value", Obj ("gold", end).transform);
		// The menu button's listener is added in Match, after this panel exists.
		Press ("buttonMenu", end);
	}

	// scoreInfoLife: the battle's lives panel, a row per player (containInfo1..5).
	static void MatchLives (Transform canvas, bool active) {
		// Each row starts hidden, and Report skips inactive rows.
		Transform lives = Obj ("scoreInfoLife", canvas, active).transform;
		for (int i = 1; i <= 5; i++) {
			Transform row = Obj ("containInfo" + i, lives, false).transform;
			Label ("playerName", row);
			Transform life = Obj ("life", row).transform;
			// Three life pictures per row. Report counts the active ones, for example 2 left
			// active reads "2 lives".
			for (int j = 1; j <= 3; j++)
				Picture ("life" + j, life);
			// imageDeath starts hidden. Report writes "dead" once it is active.
			Picture ("imageDeath", row, false);
		}
	}

	// ---------------------------------------------------------------- Resources prefabs

	// The player, human or computer: PlayerAction reads SpawnPlayer's instantiation data.
	static GameObject Player () {
		GameObject p = Obj ("player");
		// The tag "player" is on the root. The child collider below is tagged "playerCollider".
		p.tag = "player";
		p.AddComponent<PhotonView> ();
		p.AddComponent<AudioSource> ();
		PlayerAction pa = p.AddComponent<PlayerAction> ();
		pa.playerName = "";
		pa.itemPickUpSound = new AudioClip ();
		pa.cactusSound = new AudioClip ();
		MovePlayer mp = p.AddComponent<MovePlayer> ();
		mp.stepSound = new AudioClip ();
		mp.frameAnimMax = 10;
		mp.speedMin = 1;
		mp.speedMax = 4;
		// Ia is present but off, so the prefab alone doesn't decide between a human and a computer
		// player.
		p.AddComponent<Ia> ().enabled = false;
		// The solid collider (radius 0.4) is smaller than the trigger of radius 0.5 on the
		// playerCollider child.
		p.AddComponent<CircleCollider2D> ().radius = 0.4f;

		GameObject mesh = SpriteObj ("mesh", p.transform);
		mesh.AddComponent<PlayerPerf> ();
		GameObject flame = SpriteObj ("lanceflamme", mesh.transform, false);
		// The flame starts hidden, 1.5 units along the mesh's local x. Its 2.5 x 1 trigger,
		// centred there, spans local x 0.25 to 2.75.
		flame.transform.localPosition = new Vector3 (1.5f, 0, 0);
		Trigger<BoxCollider2D> (flame).size = new Vector2 (2.5f, 1);
		flame.AddComponent<LanceFlamme> ().frameRateNbrMax = 10;
		SpriteObj ("triangle", mesh.transform, false);

		GameObject body = Obj ("playerCollider", p.transform);
		body.tag = "playerCollider";
		Trigger<CircleCollider2D> (body).radius = 0.5f;
		body.AddComponent<PlayerCollider> ();

		// EatBullets is an empty child, with no component.
		Obj ("EatBullets", p.transform);

		GameObject canvasPlayer = Obj ("CanvasPlayer", p.transform);
		// The enemy indicator is a UI Image under CanvasPlayer.
		GameObject indicator = Obj ("indicatorEnemy", canvasPlayer.transform);
		indicator.AddComponent<Image> ().sprite = new Sprite ();
		indicator.AddComponent<IndicatorEnemy> ();
		return p;
	}

	// A bottle: eatable on the map, carried on a player's orbit, or thrown.
	static GameObject Bottle () {
		GameObject b = Obj ("eat");
		b.tag = "eat";
		b.AddComponent<PhotonView> ();
		// A 0.5 x 0.5 trigger, so a bottle never blocks movement.
		Trigger<BoxCollider2D> (b).size = new Vector2 (0.5f, 0.5f);
		Eat e = b.AddComponent<Eat> ();
		e.spriteList = Sprites (8);
		e.damage = 20;
		e.radius = 1.2f;
		e.rotationSpeed = 200;
		e.projectileSpeed = 20;
		e.shootSound = new AudioClip ();
		e.explodeSound = new AudioClip ();
		GameObject mesh = SpriteObj ("mesh", b.transform);
		mesh.AddComponent<EatPerf> ();
		// The flameBottle child's Transform is handed to Eat directly.
		e.flameBottle = SpriteObj ("flameBottle", b.transform).transform;
		return b;
	}

	// An item on the map (potion, flamethrower, shield, bomb).
	static GameObject DroppableItem () {
		GameObject i = Obj ("droppableItem");
		i.tag = "item";
		i.AddComponent<PhotonView> ();
		// This SpriteRenderer gets no sprite, unlike those made by SpriteObj, so its sprite starts
		// null.
		i.AddComponent<SpriteRenderer> ();
		Trigger<CircleCollider2D> (i).radius = 0.5f;
		Item item = i.AddComponent<Item> ();
		// Four sprites each, the same count as the kinds of item listed above.
		item.iconeItem = Sprites (4);
		item.dropItem = Sprites (4);
		return i;
	}

	static GameObject Bomb () {
		GameObject b = SpriteObj ("bomb", null);
		b.tag = "bomb";
		b.AddComponent<PhotonView> ();
		// A solid circle collider of radius 0.4, the same as the player's body.
		b.AddComponent<CircleCollider2D> ().radius = 0.4f;
		b.AddComponent<BombItem> ().explodeSound = new AudioClip ();
		// fuzeAnim is a sprite child that stays active.
		SpriteObj ("fuzeAnim", b.transform);
		return b;
	}

	// The effects: a sound that removes itself (Boom after 1.5 s, Boom2 after 0.6 s); the bomb's
	// explosion also hurts the players around it (ExplodeBomb).
	static GameObject Effect (string name, bool longOne) {
		GameObject fx = Obj (name);
		fx.AddComponent<AudioSource> ();
		if (longOne)
			fx.AddComponent<Boom> ();
		else
			fx.AddComponent<Boom2> ();
		// The name test makes "explosion" the only effect with the 2.7-radius trigger and
		// ExplodeBomb. The other four get neither.
		if (name == "explosion") {
			Trigger<CircleCollider2D> (fx).radius = 2.7f;
			fx.AddComponent<ExplodeBomb> ();
		}
		return fx;
	}
}
