/*
 * Keeps the player's statistics across scene loads and syncs them with PlayFab. An upload runs as
 * a chain. SetUserStatsData sends thirteen statistics; on success it fetches the five leaderboard
 * rows around the player; that success then reloads all statistics into the fields and display
 * arrays. When the menu is open, the loaded values are written into the stats panel, leaderboard
 * rows and rank bar.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;

public class Stats : MonoBehaviour {

	public string PlayFabId;

	public int rank;
	public int rankSave;
	public int point;
	public int pointSave;
	public int leaderboardScore;

	public int nbrGamePlay;
	public int nbrGameWin;
	public int nbrKill;
	public int nbrDeath;
	public int nbrDamageSet;
	public int nbrDamageGet;
	public int nbrBombUse;
	public int nbrFlamethrowerUse;
	public int nbrBottleThrow;
	public int nbrTimeInGame;
	/// <summary>
	/// Parallel arrays for the menu stats panel, sized to the number of statistics returned.
	/// </summary>
	public int[] statsBundleValue;
	public string[] statsBundleKey;
	public LeaderboardUser[] leaderboard;
	/// <summary>
	/// Next free slot in statsBundleKey; it advances only for the five bundle statistics.
	/// </summary>
	private int nbrStatsBundle;

	void	Awake()
	{
		nbrStatsBundle = 0;
		// Survives scene loads, so stats fetched in one scene stay available in the next.
		DontDestroyOnLoad (gameObject);
	}

	void Start () {
		nbrStatsBundle = 0;
	}
	
	public void	fillStats()
	{
		if (GameObject.Find ("Menu") == null)
			return;
		Transform stats = GameObject.Find ("Menu").transform.Find ("menuPlay").Find ("stats");
		Transform players = stats.Find ("leaderboard").Find ("panelScore").Find ("leaderboardPlayer");
		int i = 0;
		// Each child named statsBundle takes the next key and value in child order.
		foreach (Transform source in stats) {
			if (source.name == "statsBundle") {
				source.Find ("value").GetComponent<UnityEngine.UI.Text> ().text = "" + statsBundleValue [i];
				source.Find ("key").GetComponent<UnityEngine.UI.Text> ().text = statsBundleKey [i];
				i++;
			}
		}
		i = 0;
		foreach (LeaderboardUser user in leaderboard) {
			players.GetChild (i).gameObject.SetActive (true);
			// PlayFab positions are zero-based, so they are shown starting from 1.
			players.GetChild (i).Find ("position").GetComponent<UnityEngine.UI.Text> ().text = "" + (user.position + 1);
			players.GetChild (i).Find ("playerName").GetComponent<UnityEngine.UI.Text> ().text = user.displayName;
			players.GetChild (i).Find ("score").GetComponent<UnityEngine.UI.Text> ().text = "" + user.statValue;
			i++;
		}
		// Rows beyond the returned results are hidden; five rows are expected, matching
		// MaxResultsCount.
		for (;i < 5; i++)
			players.GetChild (i).gameObject.SetActive (false);
		GameObject.Find ("Menu").transform.Find ("menuPlay").Find ("topBar").Find ("panelLeft").Find ("pseudo").GetComponent<UnityEngine.UI.Text> ().text = GetComponent<PlayerInfo> ().pseudo;
		GameObject.Find ("Menu").transform.Find ("menuPlay").Find ("topBar").Find ("rank").Find ("value").GetComponent<UnityEngine.UI.Text> ().text = "" + rank;
		GameObject.Find ("Menu").transform.Find ("menuPlay").Find ("topBar").Find ("panelLeft").Find ("rank").Find ("value").GetComponent<UnityEngine.UI.Text> ().text = "" + rank;
		// 200 points make a full bar: 150 points show 75% and a fill of 0.75.
		GameObject.Find ("Menu").transform.Find ("menuPlay").Find ("topBar").Find ("panelLeft").Find ("loadingBack").Find ("value").GetComponent<UnityEngine.UI.Text> ().text = "" + (int)((point / 200f) * 100) + "% to next rank";
		GameObject.Find ("Menu").transform.Find ("menuPlay").Find ("topBar").Find ("panelLeft").Find ("loadingBack").Find ("loadingFront").GetComponent<UnityEngine.UI.Image> ().fillAmount = point / 200f;
	}

	public int		calculLeaderScore()
	{
		int pourcentageVictoire = 0;
		// Kill ratio as a percentage using integer division; zero kills or zero deaths give 0.
		// Example: rank 3, 120 points, 30 kills and 20 deaths give 3000 + 120 + 150 = 3270.
		if (nbrKill == 0 || nbrDeath == 0)
			pourcentageVictoire = 0;
		else
			pourcentageVictoire = (nbrKill * 100) / nbrDeath;
		return rank * 1000 + point + pourcentageVictoire;
	}

	public void SetUserStatsData(uint version = 1)
	{
		// With gameStart set, rank and point are reset to 1 and 0 before the upload.
		if (GetComponent<PlayerInfo> ().gameStart) {
			rank = 1;
			point = 0;
		
		}
		leaderboardScore = calculLeaderScore ();
		List<StatisticUpdate> data = new List<StatisticUpdate> ();
		data.Add (new StatisticUpdate () {
			StatisticName = "nbrGamePlay",
			Value = nbrGamePlay,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "nbrGameWin",
			Value = nbrGameWin,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "nbrKill",
			Value = nbrKill,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "nbrDeath",
			Value = nbrDeath,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "nbrDamageSet",
			Value = nbrDamageSet,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "nbrDamageGet",
			Value = nbrDamageGet,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "nbrBombUse",
			Value = nbrBombUse,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "nbrFlamethrowerUse",
			Value = nbrFlamethrowerUse,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "nbrBottleThrow",
			Value = nbrBottleThrow,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "nbrTimeInGame",
			Value = nbrTimeInGame,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "rank",
			Value = rank,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "point",
			Value = point,
		});
		data.Add (new StatisticUpdate () {
			StatisticName = "leaderboardScore",
			Value = leaderboardScore,
		});
		
		PlayFabClientAPI.UpdatePlayerStatistics (new UpdatePlayerStatisticsRequest () {
			Statistics = data
		},
			result => {
				Debug.Log ("Successfully updated user data");
				// Next step of the chain: the stats reload runs only after the leaderboard
				// arrives.
				getUserAroundLeaderboard ();
			},
			error => {
				Debug.Log ("Got error setting user statistique");
				Debug.Log (error.ErrorDetails);
			}
		);
	}

	public void getUserAroundLeaderboard()
	{
		PlayFab.ClientModels.GetLeaderboardAroundPlayerRequest request = new PlayFab.ClientModels.GetLeaderboardAroundPlayerRequest ();
		request.StatisticName = "leaderboardScore";
		request.MaxResultsCount = 5;
		PlayFabClientAPI.GetLeaderboardAroundPlayer (request,
			resultLeaderboard => {
				leaderboard = new LeaderboardUser[resultLeaderboard.Leaderboard.Count];
				for (int i = 0; i < resultLeaderboard.Leaderboard.Count; i++) {
					leaderboard[i] = 
						new LeaderboardUser(
							resultLeaderboard.Leaderboard[i].StatValue,
							resultLeaderboard.Leaderboard[i].DisplayName,
							resultLeaderboard.Leaderboard[i].Position);
				}
				getUserStatsData ();
			}, error => {
				Debug.Log ("Got error retrieving user leaderboard:");
				Debug.Log (error.ErrorMessage);
			});
	}

	public void getUserStatsData(){
		PlayFab.ClientModels.GetPlayerStatisticsRequest request = new PlayFab.ClientModels.GetPlayerStatisticsRequest ();
		PlayFabClientAPI.GetPlayerStatistics (request,
			result => {
				statsBundleValue = new int[result.Statistics.Count];
				statsBundleKey = new string[result.Statistics.Count];
				nbrStatsBundle = 0;
				int i = 0;
				foreach (StatisticValue source in result.Statistics) {
					if (nbrStatsBundle < result.Statistics.Count)
						setVarFromDataBase (source.StatisticName, source.Value, i);
					// A bundle statistic stores its value in the slot setVarFromDataBase just
					// filled with its key; that call advanced nbrStatsBundle, hence the -1. Other
					// statistics write at their own index i, which a later bundle value can
					// overwrite. Example: nbrBombUse followed by nbrKill puts the kill value in
					// slot 0, over the bomb count.
					if ((source.StatisticName == "nbrGamePlay"
					    || source.StatisticName == "nbrGameWin" 
					    || source.StatisticName == "nbrKill"
					    || source.StatisticName == "nbrDeath"
					    || source.StatisticName == "nbrDamageSet")
					    && nbrStatsBundle < result.Statistics.Count)
						statsBundleValue [nbrStatsBundle - 1] = source.Value;
					else
						statsBundleValue [i] = source.Value;
					i++;
				}
				// The menu is refreshed only while it is showing; a player still flagged as in
				// game while in the menu is treated as conceding.
				if (GetComponent<PlayerInfo> ().inMenu) {
					fillStats ();
					GetComponent<PlayerInfo> ().menuAction ();
				}
				if (GetComponent<PlayerInfo> ().playerInGame && GetComponent<PlayerInfo> ().inMenu)
					GetComponent<PlayerInfo> ().deconnexionPlayerConcede();
			}, error => {
				Debug.Log ("Got error retrieving user stats:");
				Debug.Log (error.ErrorMessage);
			});
	}

	private void setVarFromDataBase(string key, int val, int i)
	{
		switch(key) {
		case "nbrGamePlay" : 
			nbrGamePlay = val;
			statsBundleKey [nbrStatsBundle] = "game Play";
			break;
		case "nbrGameWin" : 
			nbrGameWin = val;
			statsBundleKey [nbrStatsBundle] = "game Win";
			break;
		case "nbrKill" : 
			nbrKill = val;
			statsBundleKey [nbrStatsBundle] = "kill";
			break;
		case "nbrDeath" :
			nbrDeath = val;
			statsBundleKey [nbrStatsBundle] = "death";
			break;
		case "nbrDamageSet" : 
			nbrDamageSet = val;
			statsBundleKey [nbrStatsBundle] = "damage Set";
			break;
		// damage Get writes a key but does not advance nbrStatsBundle, so the next bundle
		// statistic takes that slot.
		case "nbrDamageGet" : 
			nbrDamageGet = val;
			statsBundleKey [nbrStatsBundle] = "damage Get";
			break;
		case "nbrBombUse" : 
			nbrBombUse = val;
			break;
		case "nbrFlamethrowerUse" : 
			nbrFlamethrowerUse = val;
			break;
		case "nbrBottleThrow" : 
			nbrBottleThrow = val;
			break;
		case "nbrTimeInGame" : 
			nbrTimeInGame = val;
			break;
		// A stored rank of 0 becomes 1.
		case "rank" :
			if (val == 0)
				rank = 1; 
			else
				rank = val;
			break;
		// Points are capped at 200, the value of a full rank bar.
		case "point" :
			if (val > 200)
				point = 200;
			else
				point = val;
			break;
		case "leaderboardScore" : 
			leaderboardScore = val;
			break;
		}
		// Advancing after the switch keeps the key and the caller's following value write on the
		// same slot.
		if (key == "nbrGamePlay"
		    || key == "nbrGameWin" 
		    || key == "nbrKill"
		    || key == "nbrDeath"
		    || key == "nbrDamageSet")
			nbrStatsBundle++;
	}

	/// <summary>
	/// One leaderboard row: score, display name and zero-based position.
	/// </summary>
	public class LeaderboardUser {

		public int		statValue;
		public string	displayName;
		public int		position;

		public LeaderboardUser(int _statValue, string _displayName, int _position)
		{
			statValue = _statValue;
			displayName = _displayName;
			position = _position;
		}
	};
}
