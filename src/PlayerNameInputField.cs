/*
 * Drives the name-entry field: on start it begins Google Analytics tracking and reports a screen
 * hit when no name is saved, and on submit it stores the name and starts the profile sync.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class PlayerNameInputField : MonoBehaviour
{
    static string playerNamePrefKey = "PlayerName";
    public Transform loadingEnsemble;

    void Start()
    {
        SA.Analytics.Google.Manager.StartTracking();
        
        InputField _inputField = this.GetComponent<InputField>();
        if (_inputField != null)
        {
            if (!PlayerPrefs.HasKey(playerNamePrefKey))
            {
                SA.Analytics.Google.Manager.Client.SendScreenHit("Choose pseudo");
            }
        }
    }

   

    /// <summary>
    /// Accepts 2 to 9 characters, so "a" is ignored. The lowercased name becomes the Photon name
    /// with a trailing space and the saved PlayerName. The persistent PlayerInfo then writes stats
    /// and user data and fetches gold, catalog and inventory, while the loading page replaces the
    /// name picker.
    /// </summary>
    public void SetPlayerName(string val)
    {
        if (val.Length >= 2 && val.Length <= 9)
        {
            val = val.ToLower();
            PhotonNetwork.playerName = val + " ";
            PlayerPrefs.SetString(playerNamePrefKey, val);
            Transform persistantObject = GameObject.Find("persistantGameObject").transform;
            persistantObject.GetComponent<PlayerInfo>().pseudo = val;
            persistantObject.GetComponent<Stats>().SetUserStatsData(1);
            persistantObject.GetComponent<PlayerInfo>().SetUserInfoData();
            persistantObject.GetComponent<PlayerInfo>().getUpdateUserGold();
            persistantObject.GetComponent<PlayerInfo>().getItemsPlayFab();
            persistantObject.GetComponent<PlayerInfo>().getPlayerItemsPlayFab();
            loadingEnsemble.gameObject.SetActive(true);
            persistantObject.GetComponent<PlayerInfo>().startCooldown();
            GameObject.Find("pseudoChoose").GetComponent<GUIAnimFREE>().MoveOut(GUIAnimSystemFREE.eGUIMove.SelfAndChildren);
            GameObject.Find("loadingPage").GetComponent<GUIAnimFREE>().MoveIn(GUIAnimSystemFREE.eGUIMove.SelfAndChildren);
        }
    }
}
