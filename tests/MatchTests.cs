/*
 * Drives match scenes through a test host and checks the scene state after time has passed. The
 * Play helpers find UI under "Canvas", list and pin computer players, put bottles onto a player
 * and send damage RPCs. Each MatchTests fact starts a match by its type number, moves time on with
 * UnityHost.Run or Step, and then asserts. Play.Start runs a tenth of a second before returning,
 * so start-up answers are in before Only or Carry change the scene.
 */
using System.Collections.Generic;
using System.Linq;
using NesScripts.Controls.PathFind;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Match helpers: paths under "Canvas", players, contacts.
static class Play
{
	/// <summary>
	/// Transform.Find returns null for a missing path, so Text or Slot then throws instead of
	/// returning an empty value.
	/// </summary>
	public static Transform UI(string path) { return GameObject.Find("Canvas").transform.Find(path); }
	public static string Text(string path) { return UI(path).GetComponent<Text>().text; }
	public static PlayerAction Me(this ScriptShare s) { return s.playerTr.GetComponent<PlayerAction>(); }
	/// <summary>
	/// Transform enumeration also yields inactive children, so players that Only switched off stay
	/// in this list and keep their positions in it from call to call.
	/// </summary>
	public static List<PlayerAction> Ias() { return Kids("spawnPlayer").Select(t => t.GetComponent<PlayerAction>()).Where(p => p.isIa).ToList(); }
	/// <summary>
	/// ToList copies the children first, so callers can move or reparent them while they iterate.
	/// </summary>
	public static IEnumerable<Transform> Kids(string name) { return GameObject.Find(name).transform.Cast<Transform>().ToList(); }
	// A match whose start-up server answers (stats reloaded) are in.
	public static ScriptShare Start(int type) { ScriptShare s = Game.Match(type); UnityHost.Run(0.1f); return s; }
	/// <summary>
	/// Time moves in 0.1 s ticks, so checks that depend on timing can only fall on those steps.
	/// </summary>
	public static void Run(float seconds) { UnityHost.Run(seconds, 0.1f); }
	// A computer player kept still at each place given, its targets cleared; the others switched off.
	public static PlayerAction[] Only(params Vector3[] at)
	{
		// Only switches players on or off by their place in this list, so the first at.Length
		// players are the ones kept.
		List<PlayerAction> ias = Ias();
		for (int i = 0; i < ias.Count; i++)
		{
			Ia ia = ias[i].GetComponent<Ia>();
			// Stops the repeated decisions that Decide describes, so a kept player never picks a
			// new target or path by itself.
			ia.CancelInvoke();
			ia.eatTarget = ia.ennemytarget = null;
			// With its path cleared, MovePlayer has nothing left to follow, so the player stays
			// where it is placed.
			ias[i].GetComponent<MovePlayer>().pathIa = null;
			ias[i].gameObject.SetActive(i < at.Length);
			if (i < at.Length)
				ias[i].transform.position = at[i];
		}
		// Called with no places, it switches every computer player off and returns an empty array.
		// If there are more places than players, the array is shorter than the list of places.
		return ias.Take(at.Length).ToArray();
	}
	/// <summary>
	/// by defaults to -1. The RPC goes to all clients, so the health change can be read back at
	/// once on the local copy.
	/// </summary>
	public static void Hit(PlayerAction p, int damage, int by = -1) { p.photonView.RPC("takeDamage", PhotonTargets.All, damage, 0, by); }
	// n bottles of the map moved onto the player, eaten on the next frame.
	public static void Carry(PlayerAction p, int n)
	{
		// Take(n) moves fewer bottles when fewer than n are on the map. Bottles is read lazily, so
		// only the ones taken are moved.
		foreach (Eat e in Bottles().Take(n))
			e.transform.position = p.transform.position;
		// The bottles are picked up only when the next frame runs, so nbrEat and the orbit stay
		// unchanged until this step.
		UnityHost.Step();
	}
	/// <summary>
	/// Skips children without an Eat component, bottles that cannot be eaten and bottles that are
	/// switched off, so bottles already carried or waiting to come back are left out.
	/// </summary>
	public static IEnumerable<Eat> Bottles() { return Kids("spawnEat").Select(t => t.GetComponent<Eat>()).Where(e => e != null && e.isEatable && e.gameObject.activeSelf); }
	public static Item Drop(int type, Vector3 at) { return PhotonNetwork.InstantiateSceneObject("droppableItem", at, Quaternion.identity, 0, new object[] { type }).GetComponent<Item>(); }
	public static Button Slot(int n) { return UI("itemAndroid/item" + n + "/Button").GetComponent<Button>(); }
	// Ia's decision, made a few times a second by InvokeRepeating.
	public static void Decide(PlayerAction p) { typeof(Ia).GetMethod("iaAction", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(p.GetComponent<Ia>(), null); }
	public static HUDTextInfo LastText() { return bl_UHTUtils.GetHUDText.texts.Last(); }
}

public class MatchTests
{
	[Fact]
	public void ArenaStartsWithOwnPlayerAndTenPlayers()
	{
		// Match is called without running a frame, so this checks the state right after set-up.
		ScriptShare s = Game.Match(1);
		Assert.Equal(10, GameObject.Find("spawnPlayer").transform.childCount);
		Assert.Equal(s.playerTr, Camera.main.GetComponent<UnityStandardAssets._2D.Camera2DFollow>().target);
		Assert.Equal(Game.Kept.GetComponent<ContainSprites>().spriteList0[0], s.playerTr.Find("mesh").GetComponent<SpriteRenderer>().sprite);
		Assert.True(Play.UI("Joystick").gameObject.activeSelf);
		Assert.NotNull(GameObject.Find("wall1").GetComponent<PerformanceObject>());
		// Searches the grid from cell (50, 50) to (40, 55). Any path found means the wall cells
		// still leave a way through.
		Assert.NotEmpty(Pathfinding.FindPath(s.grid, new Point(50, 50), new Point(40, 55), Pathfinding.DistanceType.Manhattan, false)); // beside wall1
		Assert.Contains("Player in game", SA.Analytics.Google.Manager.Client.hits);
		// Stays 0 for match type 1, while the battle test sees 1 after its first frame.
		Assert.Equal(0, s.stat.nbrGamePlay);
	}

	[Fact]
	public void BattleFillsTheRoomAndStartsAfterThreeSeconds()
	{
		ScriptShare s = Game.Match(0);
		UnityHost.Step();
		MovePlayer mp = s.playerTr.GetComponent<MovePlayer>();
		Assert.Equal(5, GameObject.Find("spawnPlayer").transform.childCount);
		Assert.Equal(1, s.stat.nbrGamePlay);
		Assert.True(Play.UI("start").gameObject.activeSelf);
		Assert.False(mp.haveInput);
		// The start panel and input are checked right after the three-second countdown has run
		// out.
		Play.Run(3.1f);
		Assert.False(Play.UI("start").gameObject.activeSelf);
		Assert.True(mp.haveInput);
	}

	[Fact]
	public void ArenaChecksRemoveSurplusComputerPlayers()
	{
		Game.Match(1);
		for (int i = 0; i < 3; i++)
			PhotonServer.JoinRemotePlayer("guest" + i);
		// For example, if the room counts 4 players (the local one and three guests), the checks
		// leave 6 computer players.
		UnityHost.Run(18.3f, 0.3f); // three 6 s checks
		Assert.Equal(10 - PhotonNetwork.room.playerCount, Play.Ias().Count);
	}

	[Fact]
	public void MapLaysBottlesThenItemsUpToMax()
	{
		Play.Start(1);
		// Switches all computer players off so none of them eats bottles while they are counted.
		Play.Only();
		SpawnEat se = GameObject.Find("spawnEat").GetComponent<SpawnEat>();
		Assert.Equal(Layouts.Bottles, Play.Kids("spawnEat").Count(t => t.GetComponent<Eat>().isEatable));
		Assert.Equal(0, se.nbrItem);
		Random.InitState(146); // the next item roll is 0: a potion
		typeof(SpawnEat).GetMethod("invokeItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(se, null);
		Assert.Single(GameObject.FindGameObjectsWithTag("item"));
		Play.Run(8);
		// After 8 s the item counter reaches maxItem + 1, while the items on the map at that
		// moment are only held between 1 and that count.
		Assert.Equal(se.maxItem + 1, se.nbrItem);
		Assert.InRange(Play.Kids("spawnEat").Count(t => t.tag == "item"), 1, se.maxItem + 1);
	}

	[Fact]
	public void DecorAvoidsCollidersAndWallsAreLaid()
	{
		Game.Menu();
		BoxCollider2D block = new GameObject("block").AddComponent<BoxCollider2D>();
		block.size = new Vector2(100, 100);
		// The box is 100 wide and centred at x = -50, so it covers x from -100 to 0.
		// DontDestroyOnLoad keeps it through the scene load that the play button starts.
		block.transform.position = new Vector3(-50, 0, 0); // the map's left half
		Object.DontDestroyOnLoad(block.gameObject);
		Game.Press("playBanner/playButton");
		Game.Until(() => GameObject.Find("spawnWall") != null && GameObject.Find("spawnWall").transform.childCount > 0, 20);
		Transform walls = GameObject.Find("spawnWall").transform, decor = GameObject.Find("spawnDecor").transform;
		Assert.Equal(walls.GetComponent<SpawnWall>().nbr, walls.childCount);
		Assert.InRange(decor.childCount, 13, 26); // 1 or 2 of each of 8 kinds, 4x the third, 2x the fourth and eighth
		Assert.All(walls.Cast<Transform>(), t => Assert.True(t.position.x >= 0));
		Assert.All(decor.Cast<Transform>(), t => Assert.True(t.position.x >= 1));
	}

	[Fact]
	public void JoystickTiltSetsSpeedAndTheHeadTurnsSmoothly()
	{
		ScriptShare s = Play.Start(1);
		Vector3 from = s.playerTr.position;
		Input.SetAxis("Horizontal", 0.5f);
		UnityHost.Run(1.5f);
		// 3 units in 1.5 s is 2 units per second at half tilt, checked to one decimal place.
		Assert.Equal(from.x + 3, s.playerTr.position.x, 1);
		Assert.Contains(s.playerTr.GetComponent<MovePlayer>().stepSound, s.playerTr.GetComponent<AudioSource>().played);
		Input.SetAxis("Horizontal", 0);
		Input.SetAxis("Vertical", 1);
		UnityHost.Step();
		// One frame after the input turns to straight up, the head has turned only between 1 and
		// 10 degrees, not the whole way.
		Assert.InRange(s.playerTr.Find("mesh").eulerAngles.z, 1, 10);
	}

	[Fact]
	public void RemotePlayerIsInterpolatedBetweenUpdates()
	{
		ScriptShare s = Play.Start(1);
		Vector2 at = s.playerTr.position + new Vector3(20, 0, 0);
		PhotonServer.JoinRemotePlayer("ann");
		GameObject ann = PhotonServer.InstantiateRemote("ann", "player", at, Quaternion.identity, new object[] { "ann ", "Cowboy", 3, false });
		PhotonView v = ann.GetComponent<PhotonView>();
		// Two updates 0.1 s apart, the second one 1 unit further. After 0.05 s the copy is
		// half-way, at +0.5. After 0.15 s it sits at the second position.
		PhotonServer.Serialize(v, 1.0, at, new Vector2(1, 0), 0f);
		PhotonServer.Serialize(v, 1.1, at + new Vector2(1, 0), new Vector2(1, 0), 0f);
		UnityHost.Step(0.05f);
		Assert.Equal(at.x + 0.5f, ann.transform.position.x, 2);
		UnityHost.Step(0.1f);
		Assert.Equal(at.x + 1, ann.transform.position.x, 2);
	}

	[Fact]
	public void EatenBottlesSpreadClockwiseFromStraightUpAndComeBackLater()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		Play.Only();
		Eat b = Play.Bottles().First();
		Play.Carry(me, 4);
		Assert.False(b.gameObject.activeSelf);
		Assert.Equal(4, me.nbrEat);
		// The orbit places run clockwise from straight up (up, right, down, left), each at the
		// bottle radius from the player.
		Vector2[] slots = { new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0) };
		Eat[] carried = me.transform.Find("EatBullets").Cast<Transform>().Select(t => t.GetComponent<Eat>()).Where(e => e.gameObject.activeSelf).ToArray();
		for (int i = 0; i < 4; i++)
			Assert.True(Vector2.Distance((Vector2)me.transform.position + slots[i] * b.radius, carried[i].finalPositionOnOrbit) < 1e-4f);
		// Moves the player off the spot where the bottles were eaten before the wait for the
		// bottle to come back.
		me.transform.position += new Vector3(5, 0, 0);
		Play.Run(3.9f);
		Assert.False(b.gameObject.activeSelf);
		Play.Run(4.2f);
		Assert.True(b.gameObject.activeSelf);
	}

	[Fact]
	public void ShootButtonThrowsABottleThatHitsARival()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		// The only active rival stands 3 units to the right, in line with the throw.
		PlayerAction rival = Play.Only(me.transform.position + new Vector3(3, 0, 0))[0];
		Play.Carry(me, 1);
		Transform b = me.transform.Find("EatBullets").GetComponentInChildren<Eat>().transform;
		Assert.True(me.buttonShoot.interactable);
		me.buttonShoot.onClick.Invoke();
		Assert.Equal(0, me.nbrEat);
		UnityHost.Run(0.3f);
		// The hit takes the rival's health down to between 76 and 85.
		Assert.InRange(rival.health, 76, 85);
		Assert.Equal(1, s.stat.nbrBottleThrow);
		// With no bottle left, the shoot button stops being clickable.
		Assert.False(me.buttonShoot.interactable);
		Assert.False(b.gameObject.activeSelf);
		Assert.Equal("EatBullets", b.parent.name);
	}

	[Fact]
	public void MissedShotFliesForAMomentThenRejoinsThePool()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		Play.Only();
		// No rival is active and the player stands far from the others, so the throw hits nothing.
		me.transform.position = new Vector3(-25, -35, 0);
		Play.Carry(me, 1);
		Transform b = me.transform.Find("EatBullets").GetComponentInChildren<Eat>().transform;
		me.buttonShoot.onClick.Invoke();
		UnityHost.Run(0.6f);
		Assert.Equal("projectiles", b.parent.name);
		// More than 10 units travelled in 0.6 s, and the bottle is still under "projectiles".
		Assert.True(b.position.x > -15);
		UnityHost.Run(0.2f);
		Assert.Equal("EatBullets", b.parent.name);
		Assert.False(b.gameObject.activeSelf);
	}
}
