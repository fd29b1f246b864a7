using UnityEngine;
using UnityEngine.SceneManagement;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// On "persistantGameObject" with PlayerInfo and Stats: signs in to PlayFab with this device's id
/// and starts PlayerInfo's loading.
/// </summary>
public class PlayFabManager : MonoBehaviour
{
	public string PlayFabId;
	public GameObject myNetworkManager;
	public GameObject pseudoChoose;

	private void OnEnable()
	{
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	// Both belong to the menu scene, so they are found again each time it loads.
	private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
	{
		if (scene.name == "menu")
		{
			myNetworkManager = GameObject.Find("myNetworkManager");
			// Hidden until PlayerInfo.menuAction shows it, so looked up under its parent.
			pseudoChoose = GameObject.Find("Menu").transform.Find("pseudoChoose").gameObject;
		}
	}

	private void Start()
	{
		login();
	}

	void login()
	{
		var request = new LoginWithCustomIDRequest
		{
			CustomId = SystemInfo.deviceUniqueIdentifier,
			CreateAccount = true
		};

		PlayFabClientAPI.LoginWithCustomID(request, result =>
		{
			PlayFabId = result.PlayFabId;
			Debug.Log("Logged in " + PlayFabId + (result.NewlyCreated ? " (new account)" : ""));
			PlayerInfo info = GetComponent<PlayerInfo>();
			info.PlayFabId = PlayFabId;
			GetComponent<Stats>().PlayFabId = PlayFabId;
			info.getUserInfoData(true);
			info.getUpdateUserGold(0);
			info.getItemsPlayFab();
			info.getPlayerItemsPlayFab();
		}, error =>
		{
			Debug.Log("Got error logging in");
			Debug.Log(error.ErrorMessage);
		});
	}
}
