/*
 * Keeps the player's profile alive across scenes and keeps it in step with PlayFab. The display
 * name, tutorial flag, chosen skin, last quest time and in-game flag are stored as user data, and
 * gold is the "DR" virtual currency. The shop catalog and the owned inventory are cached in
 * arrays. Each time the menu scene loads, it rebinds its UI references, clears the in-game flag
 * and writes the profile back. A successful write reads the data again through getUserInfoData,
 * and a read that finds no data seeds a new account with defaults. The Stats and PlayFabManager
 * components on the same GameObject take part in these flows.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour
{
    /// <summary>
    /// Saved to user data. It is cleared on every menu load where a PlayFab id exists, and by
    /// deconnexionPlayerConcede.
    /// </summary>
    public bool playerInGame = false;
    public bool gameStart;

    public string PlayFabId;
    /// <summary>
    /// Balance of the "DR" virtual currency, overwritten by each currency or inventory response.
    /// </summary>
    public int gold;
    public int scoreLeaderboard;
    public string pseudo;
    public bool tutoDone;


    public Transform loadingEnsemble;
    public Text loading;
    public Text pourcentage;
    public Text goldText;
    public Image loadingBack;


    /// <summary>
    /// Entry from the "skins" catalog: costReal holds the "RM" price and costVirtual holds the "DR"
    /// price.
    /// </summary>
    public class ShopItem 
    {
        public string itemId;        // ItemID from the Catalog
        public string displayName;  // DisplayName From the Catalog
        public float costReal;        // VirtualCurrencyPrice
        public uint costVirtual;            // In Game Virtual Currency

        // RM | DR
        public ShopItem(string _itemid, string _displayName, float _costReal, uint _costVirtual)
        {
            this.itemId = _itemid;
            this.displayName = _displayName;
            this.costReal = _costReal;
            this.costVirtual = _costVirtual;
        }
    }

    /// <summary>
    /// Filled by getItemsPlayFab and then sorted ascending by costVirtual.
    /// </summary>
    public ShopItem[] _shopItem;

    public class SkinsPlayer
    {
        public string itemId;        // ItemID from the Catalog
        public string displayName;  // DisplayName From the Catalog

        // RM | DR
        public SkinsPlayer(string _itemid, string _displayName)
        {
            this.itemId = _itemid;
            this.displayName = _displayName;
        }
    }

    /// <summary>
    /// Owned inventory items, rebuilt from scratch on every getPlayerItemsPlayFab response.
    /// </summary>
    public SkinsPlayer[] _skinsPlayer;

    public Shop shop;
    public string skinChoose;

    public long secondsDateLastQuest;

    public int coinWin;


    public bool inMenu;


    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    /// <summary>
    /// The object survives scene loads, but its UI references point into the menu scene, so they
    /// are looked up again on every menu load.
    /// </summary>
    private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        if(scene.name == "menu")
        {
            inMenu = true;
            getObjectAttached();
            // Runs only once a PlayFab login exists: the in-game flag is cleared, gold is read by
            // adding 0 DR, and the profile is written, which then re-reads it.
            if (!string.IsNullOrEmpty(GetComponent<PlayFabManager>().PlayFabId))
            {
                print("oki YOLO");
                playerInGame = false;//deconexion si connecté
                getUpdateUserGold(0);
                SetUserInfoData(false);
            }
        }
        else
        {
            inMenu = false;
        }
    }

    /// <summary>
    /// Resolves UI by hierarchy path, so loadingPage, Menu and every named child must exist in the
    /// loaded scene or a null reference is thrown.
    /// </summary>
    public void getObjectAttached()
    {
        this.loadingEnsemble = GameObject.Find("loadingPage").transform.Find("loadingBack");
        this.loading = loadingEnsemble.Find("Loading").GetComponent<Text>();
        this.pourcentage = loadingEnsemble.Find("pourcentage").GetComponent<Text>();
        this.loadingBack = loadingEnsemble.Find("loadingFront").GetComponent<Image>();
        this.goldText = GameObject.Find("Menu").transform.Find("menuPlay").Find("valueGold").Find("value").GetComponent<Text>();
        this.shop = GameObject.Find("Menu").transform.Find("menuPlay").Find("Shop").GetComponent<Shop>();
    }


    private void Awake()
    {
        //début script a garder
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    private void Start()
    {
        print("Starting playerInfo Script");
        startCooldown();
    }

    /// <summary>
    /// Needs loadingEnsemble, loadingBack and pourcentage assigned beforehand; it shows the panel
    /// and runs a 2.5 second progress bar.
    /// </summary>
    public void startCooldown()
    {
        loadingEnsemble.gameObject.SetActive(true);
        StartCoroutine(cooldownLoading());
    }

    /// <summary>
    /// Polls about every 10 ms and sets percent to the elapsed share of 2.5 s. For example, 1 s
    /// after start timeLeft is 1.5, so percent is 0.4, the fill is 0.4 and the text reads "40%".
    /// </summary>
    IEnumerator cooldownLoading()
    {
        float t = 0f;
        float timeLeft = 0f;
        float endTime = 2.5f + Time.time;
        while (t < endTime)
        {
            yield return new WaitForSeconds(0.01f);
            t = Time.time;
            timeLeft = endTime - t;
            float percent = 1f - (timeLeft / 2.5f);
            loadingBack.fillAmount = percent;
            pourcentage.text = (int)(percent * 100) + "%";
        }
    }


    /// <summary>
    /// Sorts ascending by costVirtual: at the first adjacent pair out of order it swaps them and
    /// recurses to rescan from the start. Costs 50,20,30 become 20,50,30, the nested call swaps
    /// them to 20,30,50, and the next scan finds nothing to swap.
    /// </summary>
    public void reOrderShopItem()
    {
        for (int i = 0; i < _shopItem.Length; i++)
        {
            ShopItem shop1 = _shopItem[i];
            if (i + 1 < _shopItem.Length)
            {
                if (shop1.costVirtual > _shopItem[i + 1].costVirtual)//alors on inverse
                {
                    _shopItem[i] = _shopItem[i + 1];
                    _shopItem[i + 1] = shop1;
                    reOrderShopItem();
                }
            }


        }
    }



    /// <summary>
    /// Sets the account display name to pseudo; success does nothing more and failure is only
    /// logged.
    /// </summary>
    public void SetUserPseudoName(bool firstTime=false)
    {
        if (firstTime)
        {
            loading.text = "Checking data";
        }

        var request = new UpdateUserTitleDisplayNameRequest
        {
            DisplayName = pseudo
        };
        

        PlayFabClientAPI.UpdateUserTitleDisplayName(request, result =>
        {

        }, error =>
        {
            Debug.Log("Got error setting update user pseudo");
            Debug.Log(error.ErrorDetails);
        });
    }





    /// <summary>
    /// firstTime only changes the loading text and forces the skin to "Cowboy". Booleans are stored
    /// as bool.ToString() text, which getUserInfoData parses by comparing against "False".
    /// </summary>
    public void SetUserInfoData(bool firstTime=false)
    {
        if (firstTime)
        {
            loading.text = "Checking data";
        }

        var request = new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string>
            {
                {"pseudo", pseudo.ToString()},
                {"tutoDone", tutoDone.ToString()},
                {"skinChoose",firstTime ? "Cowboy": skinChoose},
                {"secondsDateLastQuest",secondsDateLastQuest.ToString() },
                {"playerInGame",playerInGame.ToString() }
            }
        };
        // After a successful write the display name is pushed and the data is read back, so local
        // fields reflect what the server holds.
        PlayFabClientAPI.UpdateUserData(request, result =>
        {
            SetUserPseudoName();
            getUserInfoData(false);
        }, error =>
        {
            Debug.Log("Got error setting user data");
            Debug.Log(error.ErrorDetails);
        });
    }

    /// <summary>
    /// Adds g to "DR" and keeps the returned balance; with the default of 0 it only reads the
    /// balance.
    /// </summary>
    public void getUpdateUserGold(int g = 0)
    {
        var request = new AddUserVirtualCurrencyRequest
        {
            VirtualCurrency = "DR",
            Amount = g
        };

        PlayFabClientAPI.AddUserVirtualCurrency(request, result =>
        {
            gold = result.Balance;
            if (goldText != null)//affiche le nombre de goldText que si on est dans le menu
            {
                goldText.text = "" + gold;
            }
        }, error =>
        {
            Debug.Log("Got error retrieving Currency data:");
            Debug.Log(error.ErrorMessage);
        });
    }

    public void getPlayerItemsPlayFab()
    {
        var request = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(request, result =>
        {
            var num = 0;
            // Sized from the inventory count, so each item fills exactly one slot.
            _skinsPlayer = new SkinsPlayer[result.Inventory.Count];
            foreach (var item in result.Inventory)
            {
                _skinsPlayer[num] = new SkinsPlayer(item.ItemId, item.DisplayName);
                num++;
            }

            // Expects the response to list a "DR" balance; a missing key throws inside the
            // callback.
            gold = result.VirtualCurrency["DR"];
            if (goldText != null)//affiche le nombre de goldText que si on est dans le menu
            {
                goldText.text = "" + gold;
            }
            // shop must already be bound by getObjectAttached; the list is only redrawn while the
            // shop panel is active.
            if (shop.gameObject.activeSelf)
            {
                shop.majShop();
            }

        }, error =>
        {
            Debug.Log("Got error retrieving item inventory");
            Debug.Log(error.ErrorMessage);
        });
    }


    public void getItemsPlayFab()
    {

        var request = new GetCatalogItemsRequest

        {
            CatalogVersion = "skins"
        };

        PlayFabClientAPI.GetCatalogItems(request, result =>
        {
            var num = 0;
            _shopItem = new ShopItem[result.Catalog.Count];
            foreach (var item in result.Catalog)
            {
                // Each catalog item needs both an "RM" and a "DR" price or the lookup throws; the
                // "DR" price fills costVirtual and the "RM" price is widened to float.
                _shopItem[num] = new ShopItem(item.ItemId, item.DisplayName, item.VirtualCurrencyPrices["RM"] ,item.VirtualCurrencyPrices["DR"]);
                num++;
            }
            // Sorted right after loading, so the shop receives items cheapest first.
            reOrderShopItem();

        }, error =>
        {
            Debug.Log("Got error retrieving catalogue");
            Debug.Log(error.ErrorMessage);
        });
    }
    /// <summary>
    /// Reads all keys, since Keys is null. Empty data means a new account: PlayerPrefs are wiped,
    /// defaults are written (which triggers another read that now finds data), starting stats are
    /// set and the catalog is loaded. Otherwise each known key is copied into its field and the
    /// leaderboard position is requested.
    /// </summary>
    public void getUserInfoData(bool firstTime=false)
    {
        if (firstTime)
        {
            loading.text = "Checking data";
        }
    

        var request = new GetUserDataRequest()
        {
            PlayFabId = PlayFabId,
            Keys = null
        };
        PlayFabClientAPI.GetUserData(request, result =>
        {
            if (result.Data == null || result.Data.Count == 0)
            {
                Debug.Log("No user data available");
                gameStart = true;//debut du tuto
                Debug.Log("(new account)");

                PlayerPrefs.DeleteAll();
                SetUserInfoData(true);//le premiere fois ici on met le skin par default a cowboy
                GetComponent<Stats>().SetUserStatsData(1);
                getItemsPlayFab();
            }
            else
            {
                foreach (var item in result.Data)
                {
                    if (item.Key == "pseudo")
                    {
                        pseudo = item.Value.Value;
                        // The trailing space matches the Photon name format used by SetPlayerName.
                        PhotonNetwork.playerName = pseudo + " ";
                        PlayerPrefs.SetString("PlayerName",pseudo);
                    }
                    else if (item.Key == "tutoDone")
                    {
                        // Any text other than the exact "False" counts as true.
                        this.tutoDone = (item.Value.Value != "False");
                    }
                    else if (item.Key == "skinChoose")
                    {
                        skinChoose = item.Value.Value;
                    }
                    else if (item.Key == "secondsDateLastQuest")
                    {
                        // Convert.ToInt64 throws on a non-numeric stored value.
                        secondsDateLastQuest = Convert.ToInt64(item.Value.Value);
                    }
                    else if (item.Key == "playerInGame")
                    {//on a été deconnecte d'une partie pendant qu'on etait dedans , sur cette ligne on commence a evaluer si on pert des points ou bien complete la partie
                        this.playerInGame = (item.Value.Value != "False");
                    }
                }
                GetComponent<Stats>().getUserAroundLeaderboard();//on recois nos stats ici
            }
        }, error =>
        {
            Debug.Log("Got error retrieving user data:");
            Debug.Log(error.ErrorMessage);
        });
    }

    /// <summary>
    /// Takes 30 points. At 0 or below above rank 1, a rank is lost and the remainder carries into a
    /// 200-point range, so rank 3 with 10 points becomes rank 2 with 180. At rank 1, points stop at
    /// 0, so 10 becomes 0.
    /// </summary>
    public void deconnexionPlayerConcede()
    {
        Stats stat = GetComponent<Stats>();
        stat.point -= 30;//-30 points si déconnecte

        if (stat.point <= 0 && stat.rank > 1)
        {
            stat.point = 200 + stat.point;
            stat.rank--;
        }
        if(stat.rank ==1 && stat.point < 0)
        {
            stat.point = 0;
        }
        playerInGame = false;//ne souhaite pas reconnexion
        // Both the stats and the cleared in-game flag are saved to PlayFab.
        stat.SetUserStatsData();
        SetUserInfoData();
    }

    /// <summary>
    /// Does nothing outside the menu. With a name set, it leaves tutorial mode and enables the
    /// network manager whatever tutoDone is. With no name, it slides the loading panel's parent out
    /// and shows the name picker.
    /// </summary>
    public void menuAction()
    {
        if (!inMenu) return;
        goldText.text = gold.ToString();
        PlayFabManager pf = GetComponent<PlayFabManager>();
        if (!string.IsNullOrEmpty(this.pseudo))//le pseudo n'est vide
        {
            gameStart = false;
            if (!tutoDone)
            {
                pf.myNetworkManager.GetComponent<MyNetworkManager>().enabled = true;
            }
            else
            {
                pf.myNetworkManager.GetComponent<MyNetworkManager>().enabled = true;
            }
        }
        else
        {
            this.loadingEnsemble.parent.GetComponent<GUIAnimFREE>().MoveOut(GUIAnimSystemFREE.eGUIMove.SelfAndChildren);

            pf.pseudoChoose.SetActive(true);
        }
    }







}
