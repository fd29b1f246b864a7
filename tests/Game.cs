using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does (example's layouts on a fresh stand-in world) and runs frames.
public static class Game
{
	public static GameObject Kept { get { return GameObject.Find("persistantGameObject"); } }
	public static PlayerInfo Info { get { return Kept.GetComponent<PlayerInfo>(); } }
	public static Stats Stat { get { return Kept.GetComponent<Stats>(); } }
	public static Quest Quests { get { return Kept.GetComponent<Quest>(); } }

	public static void New()
	{
		UnityHost.Reset();
		Layouts.RegisterAll();
	}

	// Runs frames until the condition holds, failing after the given simulated seconds.
	public static void Until(Func<bool> until, float seconds = 10)
	{
		for (float t = 0; !until(); t += 0.02f)
		{
			Assert.True(t < seconds, "timed out");
			UnityHost.Step(0.02f);
		}
	}

	// A fresh start up to the menu's lobby, the pseudo typed when the account is new.
	public static MyNetworkManager Menu(string pseudo = "bob")
	{
		New();
		SceneManager.LoadScene("menu");
		PlayFabManager pf = Kept.GetComponent<PlayFabManager>();
		Until(() => pf.myNetworkManager.GetComponent<MyNetworkManager>().enabled || pf.pseudoChoose.activeSelf);
		if (pf.pseudoChoose.activeSelf)
			pf.pseudoChoose.GetComponentInChildren<PlayerNameInputField>().SetPlayerName(pseudo);
		MyNetworkManager network = pf.myNetworkManager.GetComponent<MyNetworkManager>();
		Until(() => network.enabled && PhotonNetwork.insideLobby);
		UnityHost.Step();
		return network;
	}

	// From the menu into a match: 1 arena ("ffa"), 0 battle ("last man standing").
	public static ScriptShare Match(int type)
	{
		Menu();
		Press(type == 1 ? "playBanner/playButton" : "playBanner/battleButton");
		string scene = type == 1 ? "ffa" : "last man standing";
		Until(() => SceneManager.GetActiveScene().name == scene && GameObject.Find("script").GetComponent<ScriptShare>().playerTr != null, 20);
		return GameObject.Find("script").GetComponent<ScriptShare>();
	}

	// Presses a button of the menu, by its path below menuPlay.
	public static void Press(string path)
	{
		GameObject.Find("Menu").transform.Find("menuPlay/" + path).GetComponent<Button>().onClick.Invoke();
	}
}
