// The host's part of the Unity player: registers the layouts, loads "menu", runs the frames and does
// what a person at the screen would (types a pseudo, presses Play, moves and shoots for a while,
// leaves), printing step by step what that person sees.
// Start: dotnet run --project example [battle]
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// All of its state is static, and simulated time advances through Step, at 0.02 s a frame.
/// </summary>
public static class Program {
	/// <summary>
	/// One simulated second is 50 frames.
	/// </summary>
	const float Dt = 0.02f;
	// Simulated seconds of play in the match.
	const float MatchSeconds = 20f;
	const string Pseudo = "cowboy";

	// What the person sees goes to the console; the game's own Debug.Log lines (Unity's log, not the
	// screen) are dropped. Errors and exceptions still reach stderr.
	static System.IO.TextWriter screen;

	/// <summary>
	/// Simulated seconds since start, advanced only by Step. The single UnityHost.Step call in Play
	/// leaves it unchanged.
	/// </summary>
	static float clock;
	/// <summary>
	/// The name of the last scene loaded, set by the sceneLoaded handler.
	/// </summary>
	static string scene = "";
	/// <summary>
	/// Counts loads of "menu": 1 at start and 2 after the match. The final Wait relies on this.
	/// </summary>
	static int menuLoads;

	public static int Main (string[] args) {
		// Only a single argument equal to "battle" chooses the battle. Anything else plays the
		// arena.
		bool battle = args.Length == 1 && args[0] == "battle";
		screen = Console.Out;
		// The real console writer is kept in screen before Console.Out is replaced by a null
		// writer.
		Console.SetOut (System.IO.TextWriter.Null);
		// Must run before LoadScene so the scene and prefab builders exist.
		Layouts.RegisterAll ();
		// The handler is attached before the first load, so the first menu load is counted.
		SceneManager.sceneLoaded += (s, mode) => {
			scene = s.name;
			if (s.name == "menu")
				menuLoads++;
		};
		try {
			Play (battle);
		} catch (TimeoutException e) {
			Say ("stopped: " + e.Message);
			return 1;
		}
		return 0;
	}

	static void Play (bool battle) {
		Say ("The game starts (scene \"menu\")");
		SceneManager.LoadScene ("menu");
		// The kept object is looked up right after LoadScene, which takes the menu to be built
		// during that call.
		GameObject kept = GameObject.Find ("persistantGameObject");
		PlayFabManager playFab = kept.GetComponent<PlayFabManager> ();
		PlayerInfo info = kept.GetComponent<PlayerInfo> ();

		Wait ("the sign-in", () => !string.IsNullOrEmpty (playFab.PlayFabId), 5);
		Say ("Signed in to PlayFab (player " + playFab.PlayFabId + ")");

		// The loading bar runs; a new account gets the pseudo panel.
		int loadingShown = -25;
		Action showLoading = () => {
			// Nothing is printed while the bar is missing or hidden.
			if (info.loadingEnsemble == null || !info.loadingEnsemble.gameObject.activeInHierarchy)
				return;
			// Each step of 25 % once.
			int p = Percent (info.pourcentage);
			// p >= 0 drops unparsable text (-1), and p < 100 leaves the final 100% to the line
			// after the Wait.
			if (p >= 0 && p < 100 && p / 25 != loadingShown / 25) {
				loadingShown = p;
				Say ("Loading: " + info.loading.text + " " + p + "%");
			}
		};
		MyNetworkManager network = playFab.myNetworkManager.GetComponent<MyNetworkManager> ();
		GameObject pseudoChoose = playFab.pseudoChoose;
		Wait ("the menu or the pseudo panel", () => network.enabled || pseudoChoose.activeSelf, 10, showLoading);
		if (pseudoChoose.activeSelf) {
			Say ("The pseudo panel shows: typing \"" + Pseudo + "\" and Enter");
			InputField field = pseudoChoose.transform.Find ("InputField").GetComponent<InputField> ();
			field.text = Pseudo;
			// Setting text does not raise onEndEdit, so it is invoked by hand, as pressing Enter
			// would do.
			field.onEndEdit.Invoke (field.text);
			Say ("Pseudo: " + info.pseudo);
			// The reset lets the loading steps print again after the pseudo is chosen.
			loadingShown = -25;
		}
		Wait ("the lobby and the end of the loading bar", () => InLobby (network) && Percent (info.pourcentage) >= 100, 15, showLoading);
		Say ("Loading: " + info.loading.text + " " + info.pourcentage.text + ", done");
		ShowMenu ();

		// Play
		Say (battle ? "Pressing Play: battle (last man standing)" : "Pressing Play: arena");
		Press (battle ? "battleButton" : "playButton");
		Wait ("a room", () => PhotonNetwork.room != null, 10);
		Say ("Joined room \"" + PhotonNetwork.room.name + "\" (" + PhotonNetwork.room.playerCount + "/" + PhotonNetwork.room.maxPlayers + " players)");
		string matchScene = battle ? "last man standing" : "ffa";
		string slots = "";
		// While waiting, and only in the battle with the lobby showing, the slot names are printed
		// each time they change.
		Wait ("the match", () => scene == matchScene, 20, () => {
			if (!battle || !network.panelBattleLobby.activeSelf)
				return;
			string now = LobbySlots (network.panelBattleLobby.transform.Find ("panelPlayer"));
			if (now != slots)
				Say ("Battle lobby: " + (slots = now));
		});
		Match (battle);

		// Back in the menu
		Wait ("the menu", () => scene == "menu" && menuLoads == 2, 15);
		Say ("Back in the menu");
		// The manager is fetched again because the menu reload built a new one. The earlier
		// reference belongs to the first menu.
		MyNetworkManager network2 = playFab.myNetworkManager.GetComponent<MyNetworkManager> ();
		Wait ("the lobby", () => InLobby (network2), 10);
		ShowMenu ();
		Say ("Quitting: pressing Settings, then Exit");
		Press ("settingsButton");
		Press ("settings/exit");
		// One frame to take the Exit click. UnityHost.Step is called directly, so clock doesn't
		// move.
		UnityHost.Step (Dt);
		if (!UnityHost.QuitRequested)
			throw new TimeoutException ("Application.Quit was not taken");
		Say ("Bye");
	}

	static void Match (bool battle) {
		ScriptShare share = Find ("script").GetComponent<ScriptShare> ();
		// ScriptShare.playerTr is set once the own player exists.
		Wait ("the own player", () => share.playerTr != null, 5);
		Say ("Match \"" + scene + "\": " + Alive () + " players in");
		Transform canvas = Find ("Canvas").transform;
		Button shoot = canvas.Find ("Button Shoot back android").Find ("Button Shoot").GetComponent<Button> ();
		Transform dead = canvas.Find ("dead");
		Transform start = canvas.Find ("start");
		Transform end = canvas.Find ("panelend");
		string countdown = "";

		// Hold the joystick towards the nearest bottle on the map, or towards the nearest rival while
		// two bottles or more are carried; tap shoot while a rival is close.
		float began = clock, nextTap = clock, nextReport = clock + 5;
		// Stops after 20 simulated seconds or as soon as the end panel shows, whichever comes
		// first.
		while (clock - began < MatchSeconds && !end.gameObject.activeSelf) {
			Transform me = share.playerTr;
			if (me != null && me.gameObject.activeSelf) {
				// Rivals are the other children of spawnPlayer. Nearest already skips inactive
				// ones.
				Transform rival = Nearest (Find ("spawnPlayer").transform, me, t => t != me);
				bool close = rival != null && Vector2.Distance (rival.position, me.position) < 7;
				// With two or more bottles and a rival present, the target is the rival. Otherwise
				// it is the nearest eatable bottle, or nothing.
				Transform target = rival != null && me.GetComponent<PlayerAction> ().nbrEat >= 2 ? rival
					: Nearest (Find ("spawnEat").transform, me, t => t.GetComponent<Eat> () != null && t.GetComponent<Eat> ().isEatable);
				// With no target the direction is zero and the player stands still.
				Vector2 d = target != null ? ((Vector2)(target.position - me.position)).normalized : Vector2.zero;
				Input.SetAxis ("Horizontal", d.x);
				Input.SetAxis ("Vertical", d.y);
				if (clock >= nextTap) {
					// Adding 0.3 keeps taps on a fixed 0.3-second grid, even when a frame runs
					// past the due time.
					nextTap += 0.3f;
					if (close && shoot.gameObject.activeInHierarchy && shoot.interactable)
						shoot.onClick.Invoke ();
				}
			}
			Step ();
			// The start countdown takes precedence over the death countdown.
			string now = start.gameObject.activeSelf ? "Starting in " + start.Find ("startinTime").GetComponent<Text> ().text
				: dead.gameObject.activeSelf ? "You are dead: back in " + dead.Find ("startinTime").GetComponent<Text> ().text : "";
			// Only changed, non-empty countdown texts are printed.
			if (now != countdown && now != "")
				Say (now);
			countdown = now;
			if (clock >= nextReport) {
				nextReport += 5;
				Report (share, battle);
			}
		}
		Input.SetAxis ("Horizontal", 0);
		Input.SetAxis ("Vertical", 0);
		// nextReport - 5 is the time the last report was due. If the loop stopped within 0.1 s of
		// it, a report was just printed and none is repeated.
		if (clock - (nextReport - 5) > 0.1f)
			Report (share, battle);

		// In the arena, Escape leaves, and Play then waits for the menu.
		if (!battle) {
			Say ("Pressing Escape: leaving the arena");
			Input.PressKey (KeyCode.Escape);
			return;
		}
		// The battle has no end panel yet, so the player concedes through the exit panel.
		if (!end.gameObject.activeSelf) {
			Say ("Pressing Escape");
			Input.PressKey (KeyCode.Escape);
			Wait ("the exit panel", () => share.menuExit.gameObject.activeSelf, 2);
			Say ("The exit panel shows: pressing Concede");
			share.menuExit.Find ("concede").GetComponent<Button> ().onClick.Invoke ();
		}
		Wait ("the end panel", () => end.gameObject.activeSelf, 2);
		// Two more seconds of frames run before the panel's texts are read.
		Run (2);
		Transform result = end.Find ("victoryDefeat");
		Say ("End panel: " + result.GetComponent<Text> ().text + " (" + result.Find ("place").GetComponent<Text> ().text
			+ "), gold " + end.Find ("gold").Find ("value").GetComponent<Text> ().text
			+ ", rank " + end.Find ("rank").Find ("value").GetComponent<Text> ().text
			+ " (" + end.Find ("loadingBack").Find ("pointValue").GetComponent<Text> ().text + " to next rank)");
		Say ("Pressing the menu button");
		end.Find ("buttonMenu").GetComponent<Button> ().onClick.Invoke ();
	}

	// What the match shows now: the players alive, the own player, the arena leaderboard or the lives panel.
	static void Report (ScriptShare share, bool battle) {
		string line = Alive () + " players alive";
		if (share.playerTr != null) {
			PlayerAction me = share.playerTr.GetComponent<PlayerAction> ();
			line += "; you: health " + me.health + ", bottles carried " + me.nbrEat + " (thrown " + share.stat.nbrBottleThrow
				+ "), shields " + me.nbrShield + ", lives " + me.nbrLife + ", score " + me.score;
		}
		Say (line);
		Transform canvas = Find ("Canvas").transform;
		List<string> rows = new List<string> ();
		// The arena prints only the leaderboard rows that have text.
		if (!battle) {
			foreach (Transform row in share.leaderboard)
				if (row.GetComponent<Text> ().text != "")
					rows.Add (row.GetComponent<Text> ().text);
			Say ("  leaderboard: " + string.Join (" | ", rows));
			return;
		}
		Transform lives = canvas.Find ("scoreInfoLife");
		// With the lives panel hidden, only the summary line is printed.
		if (!lives.gameObject.activeSelf)
			return;
		foreach (Transform row in lives) {
			if (!row.gameObject.activeSelf)
				continue;
			int n = 0;
			// Counts the active life pictures: 3 means untouched, 0 means none left.
			foreach (Transform l in row.Find ("life"))
				if (l.gameObject.activeSelf)
					n++;
			bool isDead = row.Find ("imageDeath").gameObject.activeSelf;
			rows.Add (row.Find ("playerName").GetComponent<Text> ().text + (isDead ? " dead" : " " + n + " lives"));
		}
		Say ("  lives: " + string.Join (" | ", rows));
	}

	// The nearest active child of parent (other than the player) that passes the test.
	static Transform Nearest (Transform parent, Transform from, Func<Transform, bool> test) {
		// Strict < keeps the earlier child on a tie. Returns null when no child passes.
		Transform best = null;
		foreach (Transform t in parent)
			if (t.gameObject.activeSelf && test (t) && (best == null || Vector2.Distance (t.position, from.position) < Vector2.Distance (best.position, from.position)))
				best = t;
		return best;
	}

	static int Alive () {
		int n = 0;
		foreach (Transform p in Find ("spawnPlayer").transform)
			if (p.gameObject.activeSelf)
				n++;
		return n;
	}

	static bool InLobby (MyNetworkManager network) {
		// The lobby counts as ready only when the manager is enabled, its control panel is active
		// and that panel's GUIAnimFREE reports movedIn.
		return network.enabled && network.controlPanel.activeSelf && network.controlPanel.GetComponent<GUIAnimFREE> ().movedIn;
	}

	static string LobbySlots (Transform panelPlayer) {
		List<string> names = new List<string> ();
		foreach (Transform slot in panelPlayer)
			names.Add (slot.Find ("playerName").gameObject.activeSelf ? slot.Find ("playerName").GetComponent<Text> ().text : "waiting");
		return string.Join (", ", names);
	}

	// The menu as a person sees it: pseudo, rank, gold, quest.
	static void ShowMenu () {
		Transform menuPlay = Find ("Menu").transform.Find ("menuPlay");
		Transform left = menuPlay.Find ("topBar").Find ("panelLeft");
		Say ("Menu: " + TextOf (left, "pseudo") + ", rank " + TextOf (left.Find ("rank"), "value")
			+ " (" + TextOf (left.Find ("loadingBack"), "value") + "), gold " + TextOf (menuPlay.Find ("valueGold"), "value"));
		Transform quest = menuPlay.Find ("panelQuest").Find ("quest");
		// A hidden quest prints nothing. A visible "value" means progress, otherwise the quest is
		// done.
		if (quest.gameObject.activeSelf)
			Say ("Quest: " + TextOf (quest, "titre") + " - " + TextOf (quest.Find ("Panel"), "info")
				+ (quest.Find ("value").gameObject.activeSelf ? ", " + TextOf (quest, "value") + ", reward " + TextOf (quest.Find ("gold"), "value") + " gold" : ", done: open the chest"));
		Say ("Lobby: connected, the Play button is ready");
	}

	// A "57%" text as 57 (-1 when it is no percentage).
	static int Percent (Text text) {
		int p;
		// TrimEnd removes only trailing % signs: "57%" gives 57, "100%" gives 100, and "" or
		// "Loading" gives -1.
		return int.TryParse (text.text.TrimEnd ('%'), out p) ? p : -1;
	}

	// Presses a button below the menu's playBanner.
	static void Press (string path) {
		// Transform.Find follows the slash-separated path from Menu down through
		// menuPlay/playBanner.
		Find ("Menu").transform.Find ("menuPlay/playBanner/" + path).GetComponent<Button> ().onClick.Invoke ();
	}

	static string TextOf (Transform parent, string child) {
		return parent.Find (child).GetComponent<Text> ().text;
	}

	static GameObject Find (string name) {
		return GameObject.Find (name);
	}

	static void Step () {
		UnityHost.Step (Dt);
		clock += Dt;
	}

	static void Run (float seconds) {
		// Adds Dt per frame, so 2 seconds is about 100 frames.
		for (float t = 0; t < seconds; t += Dt)
			Step ();
	}

	// Runs frames until the condition holds; gives up after the given simulated seconds.
	static void Wait (string what, Func<bool> until, float seconds, Action eachFrame = null) {
		float limit = clock + seconds;
		while (!until ()) {
			// The limit is checked before each frame. After a frame, eachFrame runs only if the
			// condition still fails.
			if (clock > limit)
				throw new TimeoutException ("waited " + seconds + " s for " + what + " in vain");
			Step ();
			if (eachFrame != null && !until ())
				eachFrame ();
		}
	}

	static void Say (string line) {
		// Two decimals in the invariant culture, padded to six characters, so 3.5 prints as "[
		// 3.50 s] ".
		screen.WriteLine ("[" + clock.ToString ("0.00", System.Globalization.CultureInfo.InvariantCulture).PadLeft (6) + " s] " + line);
	}
}
