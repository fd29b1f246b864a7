/*
 * Drives the menu scene through the PlayFab client API and the PhotonServer helper, then checks
 * its panels, texts and saved data. The helpers build the common set-ups: a new account waiting
 * for its pseudo, a restart on the same device, a lobby of a given type, and remote joins. Replies
 * from PlayFab and Photon come in on later frames, so every step that needs them is followed by
 * Settle, UnityHost.Run or Game.Until before any assertion. The facts cover sign-in, pseudo,
 * lobbies and matchmaking, shop, stats, quests, settings, menu panels and the penalty for leaving
 * a battle.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Looked up again on each use, so after the menu scene reloads it points to the new scene's
	/// panel.
	/// </summary>
	static Transform MenuPlay { get { return GameObject.Find("Menu").transform.Find("menuPlay"); } }

	static string Txt(Transform t, string path) { return t.Find(path).GetComponent<Text>().text; }

	static PlayFabManager NewAccount()
	{
		// Game.New starts without an account, so the menu waits for a pseudo and its panel opens.
		Game.New();
		SceneManager.LoadScene("menu");
		PlayFabManager pf = Game.Kept.GetComponent<PlayFabManager>();
		Game.Until(() => pf.pseudoChoose.activeSelf);
		return pf;
	}

	// The app starts again on this device: a fresh persistantGameObject signs in to the same account.
	static MyNetworkManager Restart()
	{
		// Destroyed at once rather than at the end of the frame, so it is already gone when the
		// menu scene loads again.
		Object.DestroyImmediate(Game.Kept);
		SceneManager.LoadScene("menu");
		MyNetworkManager net = GameObject.Find("myNetworkManager").GetComponent<MyNetworkManager>();
		// The network manager is switched on once sign-in has finished. Settle then lets the later
		// replies fill the menu.
		Game.Until(() => net.enabled);
		Settle();
		return net;
	}

	// PlayFab answers on later frames: lets a chain of calls and answers finish.
	static void Settle() { UnityHost.Run(0.5f); }

	static Dictionary<string, UserDataRecord> UserData()
	{
		// Stays null until the success callback runs. With no error callback, a failed call leaves
		// Until waiting.
		Dictionary<string, UserDataRecord> data = null;
		PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => data = r.Data, null);
		Game.Until(() => data != null);
		return data;
	}

	static Transform Lobby(MyNetworkManager net, int type)
	{
		// Type 0 goes through the battle button. Any other type calls Connect directly.
		if (type == 0)
			Game.Press("playBanner/battleButton");
		else
			net.Connect(type); // friends: no button of the game calls it
		// Waits until the lobby shows with only the local player in it, so later joins start from
		// a count of 1.
		Game.Until(() => net.panelBattleLobby.activeSelf && net.playerCount == 1);
		return net.panelBattleLobby.transform;
	}

	static void Join(MyNetworkManager net, string rpc, string name)
	{
		PhotonServer.JoinRemotePlayer(name);
		// true adds the name as a player, and the lobby tests send false to take one out again.
		net.photonView.RPC(rpc, PhotonTargets.All, true, name, "Sheriff");
	}

	// Start and sign-in
	[Fact]
	public void NewAccountGetsDefaultsAndPseudoPanel()
	{
		Game.New();
		PlayerPrefs.SetString("PlayerName", "old");
		SceneManager.LoadScene("menu");
		PlayFabManager pf = Game.Kept.GetComponent<PlayFabManager>();
		// About half-way through loading, the bar stands between 0.45 and 0.55, and 1.5 s later it
		// reads 100%.
		Game.Until(() => Time.time >= 1.25f);
		Assert.InRange(Game.Info.loadingBack.fillAmount, 0.45f, 0.55f);
		UnityHost.Run(1.5f);
		Assert.Equal("100%", Game.Info.pourcentage.text);
		Assert.True(pf.pseudoChoose.activeSelf);
		Assert.False(pf.myNetworkManager.GetComponent<MyNetworkManager>().enabled);
		Assert.Equal("Cowboy", Game.Info.skinChoose);
		Assert.Equal("1", Txt(MenuPlay, "topBar/rank/value"));
		// The saved name "old" is cleared for an account that has no pseudo.
		Assert.Equal("", PlayerPrefs.GetString("PlayerName"));
	}

	[Fact]
	public void KnownAccountFillsMenuAndTurnsNetworkOn()
	{
		Game.Menu("bob");
		Game.Info.skinChoose = "Sheriff";
		// The skin is stored on the account and Settle waits for the reply, so the restart reads
		// it back from the account and not from local state.
		Game.Info.SetUserInfoData();
		Settle();
		Assert.True(Restart().enabled);
		Assert.Equal("bob", Txt(MenuPlay, "topBar/panelLeft/pseudo"));
		Assert.Equal("Sheriff", Game.Info.skinChoose);
		Assert.Equal("100", Txt(MenuPlay, "valueGold/value"));
		Assert.Equal("bob", Txt(MenuPlay, "stats/leaderboard/panelScore/leaderboardPlayer/player1/playerName"));
		Assert.False(Game.Kept.GetComponent<PlayFabManager>().pseudoChoose.activeSelf);
	}

	// Pseudo
	[Fact]
	public void PseudoTypedIsSavedAndSent()
	{
		PlayFabManager pf = NewAccount();
		InputField field = pf.pseudoChoose.GetComponentInChildren<InputField>();
		// The typed "CowboyBob" is lowercased everywhere it is stored. The Photon player name is
		// the same text with a trailing space.
		field.onEndEdit.Invoke("CowboyBob");
		MyNetworkManager net = pf.myNetworkManager.GetComponent<MyNetworkManager>();
		Game.Until(() => net.enabled && PhotonNetwork.insideLobby);
		Assert.Equal("cowboybob", PlayerPrefs.GetString("PlayerName"));
		Assert.Equal("cowboybob ", PhotonNetwork.playerName);
		Assert.Equal("cowboybob", UserData()["pseudo"].Value);
		Assert.Equal("cowboybob", Txt(MenuPlay, "topBar/panelLeft/pseudo"));
	}

	[Fact]
	public void PseudoTakesTwoToNineCharacters()
	{
		PlayFabManager pf = NewAccount();
		// Ten characters is one more than allowed, so nothing is stored locally or on the account.
		pf.pseudoChoose.GetComponentInChildren<PlayerNameInputField>().SetPlayerName("Abcdefghij");
		Settle();
		Assert.Equal("", Game.Info.pseudo);
		Assert.Equal("", PlayerPrefs.GetString("PlayerName"));
		Assert.Equal("", UserData()["pseudo"].Value);
	}

	// Lobby
	[Fact]
	public void LobbyShowsFailureOfflineAndReconnects()
	{
		MyNetworkManager net = Game.Menu();
		GUIAnimFREE control = net.controlPanel.GetComponent<GUIAnimFREE>();
		Assert.True(control.movedIn);
		Assert.False(net.loadingPage.GetComponent<GUIAnimFREE>().movedIn);
		// After one offline second, the failure message shows and the control panel moves out.
		// Once the network is back, the lobby is joined again within 3 s and the panel returns.
		Application.internetReachability = NetworkReachability.NotReachable;
		UnityHost.Run(1);
		Assert.True(net.messageInternetFail.gameObject.activeSelf);
		Assert.False(control.movedIn);
		Assert.False(PhotonNetwork.insideLobby);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Game.Until(() => PhotonNetwork.insideLobby, 3);
		UnityHost.Step();
		Assert.False(net.messageInternetFail.gameObject.activeSelf);
		Assert.True(control.movedIn);
	}

	// Matchmaking, and Fading: the arena loads only once the fade's speed * 3 seconds are over.
	[Fact]
	public void ArenaFadesOutThenLoadsFfa()
	{
		MyNetworkManager net = Game.Menu();
		Fading fade = GameObject.Find("Main Camera").GetComponent<Fading>();
		Game.Press("playBanner/playButton");
		Assert.Equal("Joining game...", net.messageJoiningRoom.text);
		Assert.False(net.controlPanel.GetComponent<GUIAnimFREE>().movedIn);
		Game.Until(() => PhotonNetwork.room != null);
		float joined = Time.time;
		Game.Until(() => SceneManager.GetActiveScene().name == "ffa", 3);
		// For example, a fadeSpeed of 0.5 gives 1.5 s. The arena loads in a window from 0.05 s
		// before to 0.1 s after that time, once the fade is fully opaque.
		Assert.InRange(Time.time - joined, fade.fadeSpeed * 3 - 0.05f, fade.fadeSpeed * 3 + 0.1f);
		Assert.Equal(1f, fade.alpha);
	}

	[Fact]
	public void ConnectJoinsAnOpenRoomOfItsType()
	{
		Game.Menu();
		// The battle room is of type 0, so the play button skips it and joins the type 1 arena
		// room, which holds 3 players and so reaches 4.
		PhotonServer.AddRoom("battle", new ExitGames.Client.Photon.Hashtable { { "typeMatch", 0 } }, 5, 1);
		PhotonServer.AddRoom("arena", new ExitGames.Client.Photon.Hashtable { { "typeMatch", 1 } }, 20, 3);
		Game.Press("playBanner/playButton");
		Game.Until(() => PhotonNetwork.room != null);
		Assert.Equal("arena", PhotonNetwork.room.name);
		Assert.Equal(4, PhotonNetwork.room.playerCount);
	}

	[Fact]
	public void BattleLobbyCountdownRestartsAtEachJoin()
	{
		MyNetworkManager net = Game.Menu("bob");
		Transform slots = Lobby(net, 0).Find("panelPlayer");
		Assert.Equal("bob", Txt(slots, "slot1/playerName"));
		Assert.True(slots.Find("slot2/waiting").gameObject.activeSelf);
		UnityHost.Run(5);
		Join(net, "UpdatePlayerCount", "ann");
		Assert.Equal("ann", Txt(slots, "slot2/playerName"));
		Assert.Equal(2, net.playerCount);
		Button exit = net.panelBattleLobby.transform.Find("exit").GetComponent<Button>();
		// The countdown restarts at ann's join. Exit is still clickable 6.9 s later and locked by
		// 7.1 s, then the battle scene loads.
		UnityHost.Run(6.9f);
		Assert.True(exit.interactable);
		UnityHost.Run(0.2f);
		Assert.False(exit.interactable);
		Game.Until(() => SceneManager.GetActiveScene().name == "last man standing", 3);
	}

	// A late joiner gets the room's buffered joins before its own; a leaver's row goes, the rows below move up.
	[Fact]
	public void BattleLobbyListsPlayersInJoinOrder()
	{
		MyNetworkManager net = Game.Menu("bob");
		// Four joins buffered in the room are replayed to the late joiner before its own join, so
		// bob ends in the fifth row.
		PhotonServer.AddRoom("battle", new ExitGames.Client.Photon.Hashtable { { "typeMatch", 0 } }, 5, 4);
		foreach (string n in new[] { "ann", "kid", "lou", "joe" })
			PhotonServer.BufferRpc("battle", net.photonView.viewID, "UpdatePlayerCount", true, n, "Sheriff");
		Game.Press("playBanner/battleButton");
		Game.Until(() => net.playerCount == 5);
		Transform slots = net.panelBattleLobby.transform.Find("panelPlayer");
		// Builds one line of the rows in slot order, with "- " for a slot that is waiting.
		string Rows() { string r = ""; foreach (Transform t in slots) r += t.Find("waiting").gameObject.activeSelf ? "- " : Txt(t, "playerName") + " "; return r; }
		Assert.Equal("ann kid lou joe bob ", Rows());
		// The leave is sent as "kid-12345" and still takes out kid's row. The rows below it move
		// up and a waiting slot is left at the end.
		net.photonView.RPC("UpdatePlayerCount", PhotonTargets.All, false, "kid-12345", "");
		Assert.Equal("ann lou joe bob - ", Rows());
		Assert.Equal(4, net.playerCount);
	}

	[Theory]
	[InlineData(0, "UpdatePlayerCount", 4)]
	[InlineData(2, "UpdatePlayerCountFriends", 1)]
	public void LobbyLaunchesAtOnceWhenFull(int type, string rpc, int others)
	{
		MyNetworkManager net = Game.Menu();
		Button exit = Lobby(net, type).Find("exit").GetComponent<Button>();
		// The friends lobby, alone after 8 s, has still not started, so the lock that follows
		// comes only from it being full.
		if (type == 2)
			UnityHost.Run(8);
		Assert.True(exit.interactable);
		for (int i = 0; i < others; i++)
			Join(net, rpc, "p" + i);
		UnityHost.Run(0.1f);
		Assert.False(exit.interactable);
		// A full lobby closes its room, so nobody else can join it.
		Assert.False(PhotonNetwork.room.open);
	}

	[Fact]
	public void EscapeLeavesBattleLobby()
	{
		MyNetworkManager net = Game.Menu();
		Lobby(net, 0);
		Input.PressKey(KeyCode.Escape);
		UnityHost.Step();
		Assert.Equal("Back to menu...", net.messageJoiningRoom.text);
		Assert.False(net.panelBattleLobby.GetComponent<GUIAnimFREE>().movedIn);
		// After leaving, the lobby is reached again within one second, with no room and the
		// control panel back in.
		Game.Until(() => PhotonNetwork.insideLobby, 1);
		UnityHost.Step();
		Assert.Null(PhotonNetwork.room);
		Assert.True(net.controlPanel.GetComponent<GUIAnimFREE>().movedIn);
	}

	// Shop
	static Shop OpenShop()
	{
		Game.Menu();
		Game.Press("shopButton");
		UnityHost.Step();
		return Game.Info.shop;
	}

	static Transform Item(Shop shop, string name)
	{
		// Matches items by their label. A name that is not found returns null, and the Find that
		// follows throws.
		foreach (Transform t in shop.content)
			if (Txt(t, "Text") == name)
				return t;
		return null;
	}

	[Fact]
	public void ShopSellsSkinsForGold()
	{
		Shop shop = OpenShop();
		Assert.Equal(17, shop.content.childCount);
		Assert.True(Item(shop, "Cowboy").Find("Toggle").GetComponent<Toggle>().isOn);
		Button sheriff = Item(shop, "Sheriff").Find("purchaseWithGold").GetComponent<Button>();
		Button peasant = Item(shop, "Peasant").Find("purchaseWithGold").GetComponent<Button>();
		// The account starts with 100 gold. Peasant is affordable and Rancher is not. Buying
		// Sheriff leaves 50, which is too little for Peasant.
		Assert.True(peasant.interactable);
		Assert.False(Item(shop, "Rancher").Find("purchaseWithGold").GetComponent<Button>().interactable);
		sheriff.onClick.Invoke();
		Settle();
		Assert.Equal("50", Txt(MenuPlay, "valueGold/value"));
		Assert.False(sheriff.gameObject.activeSelf);
		Assert.False(peasant.interactable);
		// Selecting the bought skin saves it on the account as skinChoose.
		Item(shop, "Sheriff").Find("Toggle").GetComponent<Toggle>().isOn = true;
		Settle();
		Assert.Equal("Sheriff", UserData()["skinChoose"].Value);
	}

	[Fact]
	public void ShopSkinsAnimateAndArrowsFollowScroll()
	{
		Shop shop = OpenShop();
		Sprite[] cowboy = Game.Kept.GetComponent<ContainSprites>().spriteByName("Cowboy");
		UnityHost.Run(0.35f);
		Sprite shown = Item(shop, "Cowboy").Find("Image").GetComponent<Image>().sprite;
		Assert.Contains(shown, cowboy);
		// After 0.35 s the shown sprite is one of Cowboy's frames but no longer the first, so the
		// animation has moved on.
		Assert.NotSame(cowboy[0], shown);
		// With the content scrolled to x = -80, there is content to the left and none to the
		// right.
		shop.content.position = new Vector3(-80, 0, 0);
		shop.showHideArrow();
		Assert.True(shop.transform.Find("arrowLeft").gameObject.activeSelf);
		Assert.False(shop.transform.Find("arrowRight").gameObject.activeSelf);
	}

	[Fact]
	public void RealMoneyPurchaseAnswersUnpaid()
	{
		Shop shop = OpenShop();
		shop.purchaseWithDollar("Sheriff", 0.99f);
		Settle();
		// The purchase is not paid, so the gold button stays, the gold is unchanged and the
		// purchase panel is closed.
		Assert.True(Item(shop, "Sheriff").Find("purchaseWithGold").gameObject.activeSelf);
		Assert.Equal(100, Game.Info.gold);
		Assert.False(shop.purchasePanel.gameObject.activeSelf);
	}

	[Fact]
	public void ReOrderShopItemSortsByGoldPrice()
	{
		Game.Menu();
		uint[] prices = { 300, 0, 150, 50, 150, 20 };
		PlayerInfo.ShopItem[] items = new PlayerInfo.ShopItem[prices.Length];
		for (int i = 0; i < prices.Length; i++)
			items[i] = new PlayerInfo.ShopItem("i" + i, "i" + i, 1, prices[i]);
		Game.Info._shopItem = items;
		Game.Info.reOrderShopItem();
		// Sorted by rising gold price. i2 and i4 both cost 150 and keep their first order.
		Assert.Equal(new[] { "i1", "i5", "i3", "i2", "i4", "i0" }, System.Array.ConvertAll(Game.Info._shopItem, s => s.itemId));
	}

	// Stats and leaderboard: statistics sent, then loaded again into the stats panel's 5 rows, the leaderboard and the top bar.
	[Fact]
	public void StatsFillPanelLeaderboardAndRank()
	{
		Game.Menu("bob");
		Stats s = Game.Stat;
		s.nbrGamePlay = 4; s.nbrGameWin = 1; s.nbrKill = 6; s.nbrDeath = 3; s.nbrDamageSet = 90;
		s.rank = 2; s.point = 50;
		s.SetUserStatsData();
		Settle();
		string[] keys = { "game Play", "game Win", "kill", "death", "damage Set" };
		int[] values = { 4, 1, 6, 3, 90 };
		Transform stats = MenuPlay.Find("stats");
		for (int i = 0; i < 5; i++)
		{
			Assert.Equal(keys[i], Txt(stats.GetChild(i), "key"));
			Assert.Equal("" + values[i], Txt(stats.GetChild(i), "value"));
		}
		Transform board = stats.Find("leaderboard/panelScore/leaderboardPlayer");
		// The theory below gives score = rank × 1000 + point + kill/death in percent. Here that is
		// 2000 + 50 + 200 (6 kills for 3 deaths) = 2250.
		Assert.Equal("2250", Txt(board, "player1/score"));
		// Only one account is on the leaderboard, so the second row is hidden.
		Assert.False(board.Find("player2").gameObject.activeSelf);
		Assert.Equal("2", Txt(MenuPlay, "topBar/panelLeft/rank/value"));
		Assert.Equal("25% to next rank", Txt(MenuPlay, "topBar/panelLeft/loadingBack/value"));
	}

	[Theory]
	[InlineData(5, 0, 3040)] // no kill ratio without deaths
	[InlineData(3, 4, 3115)] // 3 kills for 4 deaths: 75 %
	public void LeaderScoreAddsTheKillRatioInPercent(int kills, int deaths, int score)
	{
		Game.New();
		Stats s = new GameObject("s").AddComponent<Stats>();
		s.rank = 3; s.point = 40; s.nbrKill = kills; s.nbrDeath = deaths;
		// For example, rank 3 and 40 points give 3040, and 3 kills for 4 deaths add 75.
		Assert.Equal(score, s.calculLeaderScore());
	}

	// Quests
	[Fact]
	public void QuestShownThenFinishedThenRewarded()
	{
		Game.Menu();
		Quest.QuestType q = Game.Quests.activeQuest;
		Transform panel = MenuPlay.Find("panelQuest/quest");
		Assert.Equal(q.questName, Txt(panel, "titre"));
		Assert.Equal("0/" + q.valueToRaise, Txt(panel, "value"));
		// Raising the value to the target and then reloading the menu shows the chest instead of
		// the counter. Opening the chest adds the reward to the 100 gold and ends the quest.
		Game.Quests.questUpdate(q.questId, false, q.valueToRaise);
		SceneManager.LoadScene("menu");
		panel = MenuPlay.Find("panelQuest/quest");
		Game.Until(() => GameObject.Find("myNetworkManager").GetComponent<MyNetworkManager>().enabled);
		Assert.True(panel.Find("chest").gameObject.activeSelf);
		Assert.False(panel.Find("value").gameObject.activeSelf);
		panel.Find("chest").GetComponent<Button>().onClick.Invoke();
		Settle();
		Assert.Equal(100 + q.reward, Game.Info.gold);
		Assert.False(panel.gameObject.activeSelf);
		Assert.Equal("False", PlayerPrefs.GetString("questActive"));
	}

	[Theory]
	[InlineData(6, false, 0, 1, 2)]
	[InlineData(6, true, -1, 2, 0)]
	[InlineData(6, true, -1, 3, 3)]
	[InlineData(0, false, 0, 1, 1)]
	public void QuestUpdateCountsOrResets(int id, bool reset, int force, int before, int after)
	{
		Game.Menu();
		Game.Quests.activeQuest = new Quest.QuestType(6, "Serial Killer", "Kill 3 players in a row", true, 3, before, 150);
		Game.Quests.questUpdate(id, reset, force);
		Assert.Equal(after, Game.Quests.activeQuest.valueActual);
		// The saved questValue is checked only when the update is for the active quest.
		if (id == 6)
			Assert.Equal(after, PlayerPrefs.GetInt("questValue"));
	}

	// Settings
	[Fact]
	public void SettingsSaveVolumeAndSwapWithPlay()
	{
		Game.Menu();
		Transform banner = MenuPlay.Find("playBanner");
		Button settings = banner.Find("settingsButton").GetComponent<Button>();
		Assert.Equal("sound : 100%", Txt(banner, "settings/valueSound"));
		settings.onClick.Invoke();
		Assert.True(banner.Find("settings").gameObject.activeSelf);
		Assert.False(banner.Find("playButton").gameObject.activeSelf);
		// Setting the scrollbar to 0.5 sets the listener volume, the saved volume and the label to
		// 50% straight away.
		banner.Find("settings/sounds").GetComponent<Scrollbar>().value = 0.5f;
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("volume"));
		Assert.Equal("sound : 50%", Txt(banner, "settings/valueSound"));
		banner.Find("settings/exit").GetComponent<Button>().onClick.Invoke();
		// The exit button inside the settings asks the application to quit.
		Assert.True(UnityHost.QuitRequested);
		// A second click on the settings button swaps the play button back in.
		settings.onClick.Invoke();
		Assert.True(banner.Find("playButton").gameObject.activeSelf);
	}

	// Menu panels
	[Fact]
	public void MenuPanelsSwapAndFriendsSubmitShows()
	{
		MyNetworkManager net = Game.Menu();
		GestionMenuUI ui = GameObject.Find("menuUI").GetComponent<GestionMenuUI>();
		Game.Press("shopButton");
		Game.Press("statsButton");
		// Opening the stats panel moves the shop panel out and moves stats in.
		Assert.False(ui.shop.GetComponent<GUIAnimFREE>().movedIn);
		Assert.True(ui.stat.activeSelf && ui.stat.GetComponent<GUIAnimFREE>().movedIn);
		QuestObject quest = MenuPlay.Find("panelQuest/quest").GetComponent<QuestObject>();
		quest.OnMouseDownEvent();
		Assert.Contains(quest.questButtonPaper, quest.source.played);
		Assert.True(quest.transform.Find("Panel").GetComponent<GUIAnimFREE>().movedIn);
		// When the press on the quest is released, its panel closes within half a second.
		quest.OnMouseUpEvent();
		UnityHost.Run(0.5f);
		Assert.False(ui.shop.activeSelf);
		Assert.False(quest.transform.Find("Panel").gameObject.activeSelf);
		Transform fb = net.facebookPanel;
		Toggle friend = fb.Find("panelPlayer/friend1/Toggle").GetComponent<Toggle>();
		// The submit button shows only while at least one friend is ticked.
		friend.isOn = true;
		Assert.True(fb.Find("SubmitButton").gameObject.activeSelf);
		friend.isOn = false;
		Assert.False(fb.Find("SubmitButton").gameObject.activeSelf);
		net.exitFacebookpanel();
		Assert.True(net.controlPanel.GetComponent<GUIAnimFREE>().movedIn);
	}

	[Fact]
	public void ClickOnLobbyPanelLeavesBulletUntilCancel()
	{
		MyNetworkManager net = Game.Menu();
		Transform lobby = Lobby(net, 0);
		// A click on the lobby panel leaves a bullet at x = 1.78. Cancelling with exit removes it
		// within 1.1 s.
		Input.mousePosition = new Vector3(768, 360, 0);
		Input.PressMouseButton(0);
		UnityHost.Step();
		Transform bullet = lobby.Find("bullet");
		Assert.Equal(1.78f, bullet.position.x, 2);
		lobby.Find("exit").GetComponent<Button>().onClick.Invoke();
		UnityHost.Run(1.1f);
		Assert.Null(lobby.Find("bullet"));
	}

	// A player who left a battle (user data playerInGame "True") loses 30 points at the next start.
	[Theory]
	[InlineData(2, 10, 1, 180)]
	[InlineData(1, 10, 1, 0)]
	public void LeftBattleCostsThirtyPointsAtNextStart(int rank, int point, int rankAfter, int pointAfter)
	{
		Game.Menu();
		Game.Stat.rank = rank;
		Game.Stat.point = point;
		Game.Stat.SetUserStatsData();
		PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { "playerInGame", "True" } } }, null, null);
		Settle();
		Restart();
		Assert.Equal(rankAfter, Game.Stat.rank);
		Assert.Equal(pointAfter, Game.Stat.point);
		// The playerInGame flag is set back to "False", so the penalty is taken only once.
		Assert.Equal("False", UserData()["playerInGame"].Value);
		Assert.Equal("" + rankAfter, Txt(MenuPlay, "topBar/rank/value"));
	}
}
