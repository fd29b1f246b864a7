/*
 * Drives whole matches through the Game and Play helpers: it moves players and objects, steps
 * simulated frames, then checks HUD text and colours, active flags, coins and rank points paid,
 * analytics hits, and statistics read back from PlayFab. Each test starts from a fresh world, and
 * Game.cs turns off parallel test runs, so two tests never change the shared static state at once.
 * Timing matters throughout: most checks fall just before or just after a stated number of
 * simulated seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// HUD, off-screen work, match end and small parts.
public class MatchEndTests
{
	/// <summary>
	/// Read anew on each use, so Last() and Skip(Count - 2) look at the newest hits.
	/// </summary>
	static List<string> Hits { get { return SA.Analytics.Google.Manager.Client.hits; } }

	// A statistic as the PlayFab server holds it.
	static int Server(string name)
	{
		List<PlayFab.ClientModels.StatisticValue> stats = null;
		// The error callback is null, so a failed request leaves stats null; the Until below then
		// fails with "timed out" after its default 10 simulated seconds.
		PlayFab.PlayFabClientAPI.GetPlayerStatistics(new PlayFab.ClientModels.GetPlayerStatisticsRequest(), r => stats = r.Statistics, null);
		Game.Until(() => stats != null);
		// First throws if the server holds no statistic by that name.
		return stats.First(v => v.StatisticName == name).Value;
	}

	static Transform Row(string name)
	{
		// The row is found by its shown name, so the name must match exactly, trailing space
		// included; First throws when no row matches.
		return Play.UI("scoreInfoLife").Cast<Transform>().First(r => r.Find("playerName").GetComponent<Text>().text == name);
	}

	// Each computer player out on its last life, one a frame.
	static void KnockOut(IEnumerable<PlayerAction> ias)
	{
		foreach (PlayerAction ia in ias)
		{
			// With one life left, the 100-point hit below puts the player out for good.
			ia.nbrLife = 1;
			Play.Hit(ia, 100);
			UnityHost.Step();
		}
	}

	/// <summary>
	/// The own player sits at (0, -20), with rivals 12 units straight above and 20 units to the
	/// right, so the arrow should point up at the nearer one.
	/// </summary>
	[Fact]
	public void IndicatorPointsAtTheNearestFarRivalAndHidesForACloseOne()
	{
		ScriptShare s = Play.Start(1);
		Transform me = s.playerTr;
		me.position = new Vector3(0, -20, 0);
		PlayerAction[] r = Play.Only(new Vector3(0, -8, 0), new Vector3(20, -20, 0));
		Transform arrow = me.Find("CanvasPlayer/indicatorEnemy");
		Play.Run(5.3f);
		Vector3 d = arrow.position - me.position;
		Assert.Equal(1, arrow.GetComponent<Image>().color.a);
		Assert.Equal(0, d.x, 2);
		Assert.True(d.y > 0.5f);
		// Now only 5 units away: the arrow's alpha must drop to 0 within 0.4 s.
		r[0].transform.position = new Vector3(0, -15, 0);
		Play.Run(0.4f);
		Assert.Equal(0, arrow.GetComponent<Image>().color.a);
	}

	/// <summary>
	/// The frame length fixes the rate: 1 / 0.05 = 20, 1 / 0.025 = 40 and 1 / 0.01 = 100 frames a
	/// second; the colour column indexes red, yellow and green in that order.
	/// </summary>
	[Theory]
	[InlineData(0.05f, "20.00 FPS", 0)]
	[InlineData(0.025f, "40.00 FPS", 1)]
	[InlineData(0.01f, "100.00 FPS", 2)]
	public void FpsCounterShowsTheRateInItsColour(float frame, string text, int colour)
	{
		Game.Match(1);
		Text t = Play.UI("fps").GetComponent<Text>();
		UnityHost.Run(1.2f, frame);
		Assert.Equal(text, t.text);
		Assert.Equal(new[] { Color.red, Color.yellow, Color.green }[colour], t.color);
	}

	[Fact]
	public void ArenaLeaderboardRanksByScoreWithOwnPlayerLast()
	{
		ScriptShare s = Play.Start(1);
		List<PlayerAction> ias = Play.Ias();
		// The first computer player is credited with the kill, so it leads the board with score 1.
		Play.Hit(ias[1], 100, ias[0].photonView.viewID);
		Play.Run(0.4f);
		Assert.Equal("0. " + ias[0].playerName + " - 1", s.leaderboard.GetChild(0).GetComponent<Text>().text);
		// The own player ties the others at 0 but is still expected in the last row, index 5.
		Assert.Equal("5. bob - 0", s.leaderboard.GetChild(5).GetComponent<Text>().text);
	}

	[Fact]
	public void BattleLivesPanelShowsLivesLostAndALeaver()
	{
		Game.Menu();
		Game.Press("playBanner/battleButton");
		Game.Until(() => PhotonNetwork.room != null);
		// The trailing space is part of the name, and Row must match it exactly.
		PhotonServer.JoinRemotePlayer("ann ");
		ScriptShare s = null;
		Game.Until(() => (s = Object.FindObjectOfType<ScriptShare>()) != null && s.playerTr != null, 20);
		s.photonView.RPC("majPlayerInfoMenu", PhotonTargets.All, "ann ", 3, false, true);
		Play.Hit(s.Me(), 100);
		// The own player loses one of three lives, so only the last life icon turns off.
		Play.Run(3.2f);
		Assert.Equal(new[] { true, true, false }, Row("bob").Find("life").Cast<Transform>().Select(l => l.gameObject.activeSelf));
		PhotonServer.RemoveRemotePlayer("ann ");
		Play.Run(0.4f);
		Assert.True(Row("ann ").Find("imageDeath").gameObject.activeSelf);
		Assert.All(Row("ann ").Find("life").Cast<Transform>(), l => Assert.False(l.gameObject.activeSelf));
	}

	[Fact]
	public void TitleTestShowsAFloatingHello()
	{
		Game.Match(1);
		Play.UI("title").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("hello", Play.LastText().Text);
		Assert.InRange(Play.LastText().Size, 10, 12);
	}

	[Fact]
	public void OffScreenPartsTurnOffAndBackOn()
	{
		ScriptShare s = Play.Start(1);
		Vector3 near = new Vector3(-12, 5, 0);
		s.playerTr.position = near;
		PlayerAction rival = Play.Only(near + new Vector3(2, 2, 0))[0];
		Eat bottle = Play.Bottles().First();
		bottle.transform.position = near + new Vector3(0, 3, 0);
		Item item = Play.Drop(3, near + new Vector3(-2, -3, 0));
		Transform fuze = PhotonNetwork.Instantiate("bomb", near + new Vector3(-4, 2, 0), Quaternion.identity, 0).transform.Find("fuzeAnim");
		Collider2D wall = GameObject.Find("wall1").GetComponent<PolygonCollider2D>();
		for (int i = 0; i < 3; i++)
		{
			UnityHost.Step();
			// Frame 0 and frame 2 run with the player near everything placed; before frame 1 the
			// player is moved far off to (25, -25), so every part must be off on that frame and
			// back on after the player returns.
			bool on = i != 1;
			Assert.Equal(on, wall.enabled);
			Assert.Equal(on, rival.isVisibleToScreen);
			Assert.Equal(on, rival.transform.Find("CanvasPlayer").gameObject.activeSelf);
			Assert.Equal(on, bottle.isVisibleToScreen);
			Assert.Equal(on, item.isVisibleToScreen);
			Assert.Equal(on, fuze.gameObject.activeSelf);
			s.playerTr.position = on ? new Vector3(25, -25, 0) : near;
		}
	}

	/// <summary>
	/// Columns: computer players put out first, whether to concede, starting rank and points, the
	/// shown result, coins won, then the new rank and points.
	/// </summary>
	[Theory]
	[InlineData(4, false, 5, 195, "Victory ! 1st !", 50, 5, 200)] // rank 5 keeps at most 200 points
	[InlineData(3, false, 2, 195, "Defeat... 2nd", 25, 3, 5)] // rank up past 200
	[InlineData(2, false, 1, 0, "Defeat... 3rd", 20, 1, 5)]
	[InlineData(1, false, 2, 3, "Defeat... 4th", 15, 1, 198)] // rank down below 0
	[InlineData(0, false, 1, 5, "Defeat... 5th", 10, 1, 0)] // rank 1 keeps at least 0
	[InlineData(0, true, 3, 50, "Concede 5th", 0, 3, 40)]
	public void MatchEndPaysCoinsAndPoints(int knockedOut, bool concede, int rank, int point, string result, int coins, int newRank, int newPoint)
	{
		ScriptShare s = Play.Start(0);
		s.stat.rank = rank;
		s.stat.point = point;
		KnockOut(Play.Ias().Take(knockedOut));
		if (concede)
			s.menuExit.Find("concede").GetComponent<Button>().onClick.Invoke();
		else if (knockedOut < 4)
		{
			s.Me().nbrLife = 1;
			Play.Hit(s.Me(), 100);
		}
		Game.Until(() => Play.UI("panelend").gameObject.activeSelf, 4);
		Assert.Equal(result, Play.Text("panelend/victoryDefeat") + " " + Play.Text("panelend/victoryDefeat/place"));
		Assert.Equal(coins, s.coinWin);
		Assert.Equal(newRank, s.stat.rank);
		Assert.Equal(newPoint, s.stat.point);
		if (result.StartsWith("Victory"))
		{
			Assert.Equal("Victory", Hits.Last());
			UnityHost.Run(2.1f);
			Assert.Equal("+50", Play.Text("panelend/gold/value"));
			Assert.Equal("100%", Play.Text("panelend/loadingBack/pointValue"));
		}
		UnityHost.Run(0.2f);
		Assert.Equal(1, Server("nbrGamePlay"));
		// A win counts only when all four computer players went out.
		Assert.Equal(knockedOut == 4 ? 1 : 0, Server("nbrGameWin"));
	}

	[Fact]
	public void DefeatIsPaidOnceThoughOthersGoOutLater()
	{
		// Going out first pays as 5th: 10 coins, and points drop from 100 to 90.
		ScriptShare s = Play.Start(0);
		s.stat.point = 100;
		s.Me().nbrLife = 1;
		Play.Hit(s.Me(), 100);
		UnityHost.Run(0.2f);
		// Gold is read after the defeat is paid, so any later payment would change it.
		int gold = Game.Info.gold;
		List<PlayerAction> ias = Play.Ias();
		KnockOut(ias.Take(2));
		Play.Run(0.4f);
		Assert.True(Row(ias[0].playerName).Find("imageDeath").gameObject.activeSelf); // marked at the next elimination
		KnockOut(ias.Skip(2)); // the last two go out too: a draw
		Play.Run(3.2f);
		Application.Quit(); // no concede once the match has ended
		Assert.Equal("Defeat... 5th", Play.Text("panelend/victoryDefeat") + " " + Play.Text("panelend/victoryDefeat/place"));
		Assert.Equal(10, s.coinWin);
		Assert.Equal(gold, Game.Info.gold);
		Assert.Equal(90, s.stat.point);
		Assert.Equal(0, s.stat.nbrGameWin);
	}

	[Fact]
	public void OneBlastTakingTwoLastLivesStillLeavesAVictory()
	{
		ScriptShare s = Play.Start(0);
		s.playerTr.position = new Vector3(20, 0, 0);
		PlayerAction[] ias = Play.Only(new Vector3(-20, 20, 0), new Vector3(-19, 20, 0), new Vector3(20, -20, 0), new Vector3(20, 20, 0));
		ias[0].nbrLife = ias[1].nbrLife = 1;
		// Placed halfway between the two players 1 unit apart, so one blast takes both last lives
		// in the same frame.
		Object.Instantiate(s.explosion, new Vector3(-19.5f, 20, 0), Quaternion.identity);
		UnityHost.Step();
		Assert.False(ias[0].gameObject.activeSelf || ias[1].gameObject.activeSelf);
		KnockOut(ias.Skip(2));
		Game.Until(() => Play.UI("panelend").gameObject.activeSelf, 4);
		Assert.Equal("1st !", Play.Text("panelend/victoryDefeat/place"));
	}

	[Fact]
	public void EscapeFadesOutOfTheArenaBackToTheMenu()
	{
		Play.Start(1);
		Fading fade = Camera.main.GetComponent<Fading>();
		Play.Run(1.3f);
		// Any fade-in has finished by 1.3 s, since alpha is then 0.
		Assert.Equal(0, fade.alpha);
		Input.PressKey(KeyCode.Escape);
		Play.Run(0.5f);
		// Half a second after Escape the fade is part way, alpha between 0.3 and 0.5.
		Assert.InRange(fade.alpha, 0.3f, 0.5f);
		Game.Until(() => SceneManager.GetActiveScene().name == "menu", 2.5f);
		UnityHost.Step();
		Assert.Null(PhotonNetwork.room);
		Assert.True(Game.Info.inMenu);
	}

	[Fact]
	public void EscapeInBattleAsksFirst()
	{
		ScriptShare s = Play.Start(0);
		Input.PressKey(KeyCode.Escape);
		UnityHost.Step();
		Assert.True(s.menuExit.gameObject.activeSelf);
		s.menuExit.Find("cancel").GetComponent<Button>().onClick.Invoke();
		Assert.False(s.menuExit.gameObject.activeSelf);
		Assert.False(Play.UI("panelend").gameObject.activeSelf);
	}

	[Fact]
	public void QuittingDuringABattleConcedes()
	{
		Play.Start(0);
		Application.Quit();
		Assert.Equal("Concede", Play.Text("panelend/victoryDefeat"));
		// Conceding records two hits in this order: "Concede", then "Exit".
		Assert.Equal(new[] { "Concede", "Exit" }, Hits.Skip(Hits.Count - 2));
	}

	[Fact]
	public void ClosingTheAppMidBattleCostsThirtyPointsAtTheNextStart()
	{
		ScriptShare s = Play.Start(0);
		s.stat.point = 100;
		// Points are set to 100 here; at the next start they are expected to drop by 30, to 70.
		s.stat.SetUserStatsData(1);
		UnityHost.Run(0.1f);
		Object.Destroy(Game.Kept); // the app is closed mid-match
		UnityHost.Step();
		SceneManager.LoadScene("menu");
		Game.Until(() => Game.Stat.point == 70, 5);
		Assert.False(Game.Info.playerInGame);
	}

	[Theory]
	[InlineData("dieEffect", 1.5f)] // Boom
	[InlineData("hitEffect", 0.6f)] // Boom2
	public void EffectsRemoveThemselves(string effect, float life)
	{
		Game.New();
		GameObject fx = (GameObject)Object.Instantiate(Resources.Load(effect), Vector3.zero, Quaternion.identity);
		// The effect must still exist 0.1 s before its life ends and be gone 0.1 s after it.
		UnityHost.Run(life - 0.1f);
		Assert.True(fx);
		UnityHost.Run(0.2f);
		Assert.False(fx);
	}

	[Fact]
	public void ReporterGuiHandsOnGuiToTheReporter()
	{
		Game.New();
		SceneManager.LoadScene("menu");
		Reporter r = Object.FindObjectOfType<Reporter>();
		UnityHost.Step();
		Assert.Equal(1, r.drawCount);
	}

	[Fact]
	public void RotateSpinsAHundredDegreesASecond()
	{
		Game.New();
		SceneManager.LoadScene("menu");
		Rotate r = Object.FindObjectOfType<Rotate>();
		UnityHost.Run(0.5f);
		// 0.5 s at 100 degrees a second is 50, compared after rounding to one decimal.
		Assert.Equal(50, r.transform.eulerAngles.y, 1);
	}

	[Theory]
	[InlineData("Sheriff", true)]
	[InlineData("Nobody", false)] // unknown: Cowboy
	public void SkinsAreFoundByName(string skin, bool sheriff)
	{
		Game.New();
		ContainSprites cs = Layouts.Persistent().GetComponent<ContainSprites>();
		UnityHost.Step();
		Assert.Same(sheriff ? cs.spriteList1 : cs.spriteList0, cs.spriteByName(skin));
	}
}
