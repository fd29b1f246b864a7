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

   

    public void SetPlayerName(string val)
    {
        if (val.Length >= 2 && val.Length <= 9)
        {
            val = val.ToLower();
            PhotonNetwork.playerName = val + " ";
            PlayerPrefs.SetString(playerNamePrefKey, val);
            Transform pk = GameObject.Find("persistantGameObject").transform;
            pk.GetComponent<PlayerInfo>().pseudo = val;
            pk.GetComponent<Stats>().SetUserStatsData(1);
            pk.GetComponent<PlayerInfo>().SetUserInfoData();
            pk.GetComponent<PlayerInfo>().getUpdateUserGold();
            pk.GetComponent<PlayerInfo>().getItemsPlayFab();
            pk.GetComponent<PlayerInfo>().getPlayerItemsPlayFab();
            loadingEnsemble.gameObject.SetActive(true);
            pk.GetComponent<PlayerInfo>().startCooldown();
            GameObject.Find("pseudoChoose").GetComponent<GUIAnimFREE>().MoveOut(GUIAnimSystemFREE.eGUIMove.SelfAndChildren);
            GameObject.Find("loadingPage").GetComponent<GUIAnimFREE>().MoveIn(GUIAnimSystemFREE.eGUIMove.SelfAndChildren);
        }
    }
}
