/*
 * Drives the skin shop screen. On start it finds its panels and the shared PlayerInfo and
 * ContainSprites components, then builds one card per shop item from PlayerInfo's shop and
 * owned-skin lists. An unowned card with a price gets a gold purchase button, and any other card
 * gets a toggle for choosing the skin. Purchases show a two-second loading bar and send a PlayFab
 * request, then reload the player's items. Each frame the card images step through a sprite
 * sequence that runs forward and then backward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayFab.ClientModels;
using PlayFab;
using System;

public class Shop : MonoBehaviour {

    public Transform purchasePanel;
    public Transform content;
    public Transform item;
    public PlayerInfo playerInfo;
    public ContainSprites containSprites;

    public float timeAnim;
    public float frameAnim;
    public bool animUp;
    public int spriteIndex;

    /// <summary>
    /// Must run before majShop, Update or showHideArrow, since they all use these references. The
    /// lookups go by exact object names in the scene hierarchy.
    /// </summary>
    public void getObjectAttached() {
        purchasePanel = GameObject.Find("Menu").transform.Find("menuPlay").Find("Purchase");
        content = transform.Find("Scroll View").Find("Viewport").Find("Content");
        playerInfo = GameObject.Find("persistantGameObject").GetComponent<PlayerInfo>();
        containSprites = GameObject.Find("persistantGameObject").GetComponent<ContainSprites>();
    }


 
    public void Start() {
        getObjectAttached();
        majShop();
        showHideArrow();
    }

    /// <summary>
    /// A toggle group fires this for both the toggle that turns on and the one that turns off. Only
    /// the card whose toggle is on and whose label matches displayName saves the skin choice, so
    /// the toggle turning off changes nothing.
    /// </summary>
    public void selectPersonnageToggle(string itemId, string displayName) {
        foreach (Transform item in content) {
            if (item.Find("Toggle").GetComponent<Toggle>().isOn && displayName == item.Find("Text").GetComponent<Text>().text) {
                playerInfo.skinChoose = displayName;
                playerInfo.SetUserInfoData(false);
                
            }
        }
    }

    /// <summary>
    /// Fills the loading bar from 0 to 1 over two seconds of game time, whatever the request is
    /// doing. For example, 0.5 s in, timeLeft is 1.5, so percent is 1 - 1.5/2 = 0.25 and the label
    /// reads "25%".
    /// </summary>
    IEnumerator cooldownLoading() {
        Image loadingFront = purchasePanel.Find("loadingPurchase").Find("loadingBack").Find("loadingFront").GetComponent<Image>();
        Text pourcentage = purchasePanel.Find("loadingPurchase").Find("loadingBack").Find("pourcentage").GetComponent<Text>();

        float t = 0;
        float timeLeft = 2;
        float endTime = 2 + Time.time;
        while (t < endTime) {
            yield return new WaitForSeconds(0.01f);
            float percent = 1 - (timeLeft / 2);
            loadingFront.fillAmount = percent;
            pourcentage.text = (int)(percent * 100) + "%";
            t = Time.time;
            timeLeft = endTime - t;
        }

    }

    /// <summary>
    /// Both callbacks reload the player's items, so the shop can refresh whether the purchase
    /// worked or failed. The price sent is the item's virtual cost, cast to int.
    /// </summary>
    public void purchaseWithGold(string itemId, UInt32 costVirtual) {
        purchasePanel.gameObject.SetActive(true);
        StartCoroutine(cooldownLoading());

        PurchaseItemRequest request = new PurchaseItemRequest
        {
            ItemId = itemId,
            VirtualCurrency = "DR",
            Price = (int)costVirtual,
            CatalogVersion = "skins"
        };
        PlayFabClientAPI.PurchaseItem(request, result =>
        {
            playerInfo.getPlayerItemsPlayFab();
        },
        error =>
        {
            Debug.Log("Got error purchasing item");
            Debug.Log(error.ErrorMessage);
            playerInfo.getPlayerItemsPlayFab();
        }, null);

    }

    /// <summary>
    /// Uses the same request shape as the gold purchase, but with a different currency code and a
    /// price of 0.
    /// </summary>
    public void purchaseWithDollar(string itemId, float costReal) {
        print("0");

        purchasePanel.gameObject.SetActive(true);

        print("1");
        StartCoroutine(cooldownLoading());
        print("2");
        print("3");
        PurchaseItemRequest request = new PurchaseItemRequest
        {
            ItemId = itemId,
            VirtualCurrency = "FR",
            Price = 0,
            CatalogVersion = "skins"
        };
        PlayFabClientAPI.PurchaseItem(request, result =>
        {
            playerInfo.getPlayerItemsPlayFab();
        },
        error =>
        {
            Debug.Log("Got error purchasing item");
            Debug.Log(error.ErrorMessage);
            playerInfo.getPlayerItemsPlayFab();
        }, null);
    }

    /// <summary>
    /// Returns false when any owned skin has this itemId, and true when the owned list has no
    /// match, including when it is empty.
    /// </summary>
    public bool playerNotPurchasedItem(string itemId) {
        foreach (var item in playerInfo._skinsPlayer) {
            if (item.itemId == itemId) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Builds or refreshes one card per shop item. Existing children of content are reused by
    /// index, and a card is cloned only when index i has no child yet, so this can be called again
    /// without duplicating cards.
    /// </summary>
    public void majShop() {
        RectTransform rectItem;
        
        for (int i = 0; i < playerInfo._shopItem.Length; i++) {
            rectItem = null;
            if (content.childCount <= i) {
                rectItem = Instantiate(item, item.position, item.rotation) as RectTransform;
                // Lays cards out 300 units apart. Item 0 sits at x 50 and item 2 at x 650.
                rectItem.anchoredPosition = new Vector2(50 + (i * 300), 0);
                rectItem.SetParent(content, false);
            } else {

                rectItem = content.GetChild(i).GetComponent<RectTransform>();
            }
            // Shows the real price one cent lower and never below zero. For example, 1.00 becomes
            // 0.99 and 0.005 becomes 0.
            float costReal = playerInfo._shopItem[i].costReal - 0.01 < 0 ? 0 : (playerInfo._shopItem[i].costReal - 0.01f);
            uint costVirtual = playerInfo._shopItem[i].costVirtual;
            string itemId = playerInfo._shopItem[i].itemId;
            string displayName = playerInfo._shopItem[i].displayName;

            rectItem.transform.Find("Text").GetComponent<Text>().text = displayName;
            rectItem.transform.Find("Image").GetComponent<Image>().sprite = containSprites.spriteByName(displayName)[0];

            if (costVirtual > 0 || costReal > 0) {

                if (playerNotPurchasedItem(playerInfo._shopItem[i].itemId)) {
                    rectItem.transform.Find("purchaseWithGold").Find("Text").GetComponent<Text>().text = "" + costVirtual;
                    // Clears the old listener first, so calling majShop again does not stack
                    // several purchase calls on one button.
                    rectItem.transform.Find("purchaseWithGold").GetComponent<Button>().onClick.RemoveAllListeners();
                    rectItem.transform.Find("purchaseWithGold").GetComponent<Button>().onClick.AddListener(() => purchaseWithGold(itemId, costVirtual));
                    // The button stays visible, but can only be clicked when the player's gold
                    // covers the cost.
                    rectItem.transform.Find("purchaseWithGold").GetComponent<Button>().interactable = playerInfo.gold >= costVirtual;

                    // Skips the toggle setup, so an unowned priced card only offers a purchase.
                    continue;
                }
            }

            // Reached by free items and by items the player already owns.
            rectItem.transform.Find("purchaseWithGold").gameObject.SetActive(false);
            rectItem.transform.Find("Toggle").gameObject.SetActive(true);
            rectItem.transform.Find("Toggle").GetComponent<Toggle>().group = content.GetComponent<ToggleGroup>();
            if (displayName == playerInfo.skinChoose) {
                rectItem.transform.Find("Toggle").GetComponent<Toggle>().isOn = true;
            }
            rectItem.transform.Find("Toggle").GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
            rectItem.transform.Find("Toggle").GetComponent<Toggle>().onValueChanged.AddListener((value) => selectPersonnageToggle(itemId, displayName));
        }
        // Closes the loading panel opened by the purchase methods once the cards are rebuilt.
        purchasePanel.gameObject.SetActive(false);
    }

    public void Update() {
        // Needs one child of content per shop item in the same order, as majShop creates them.
        // spriteIndex stays between 0 and 4, so each sprite list needs at least five entries.
        if (timeAnim >= 1f / frameAnim) {
            for (int i = 0; i < playerInfo._shopItem.Length; i++) {
                string displayName = playerInfo._shopItem[i].displayName;
                Transform image = content.GetChild(i).Find("Image");
                image.GetComponent<Image>().sprite = containSprites.spriteByName(displayName)[spriteIndex];
            }
        }
        animate();
    }

    /// <summary>
    /// Advances one frame every 1/frameAnim seconds. spriteIndex bounces 0,1,2,3,4,3,2,1,0,1
    /// because the direction flips at either end before the step. If frameAnim is 0 the interval is
    /// infinite and the index never changes.
    /// </summary>
    public void animate() {
        if (timeAnim >= 1f / frameAnim) {
            if (spriteIndex == 4 && animUp || spriteIndex == 0 && !animUp) {
                Vector3 rot = transform.eulerAngles;
                rot.z = UnityEngine.Random.Range(0.0f, 360.0f);
                animUp = !animUp;

            }

            if (animUp) {
                spriteIndex++;
            }
            else {
                spriteIndex--;
            }
            timeAnim = 0;
        }
        timeAnim += Time.deltaTime;
    }
    private void OnEnable() {
        showHideArrow();
    }

    private void OnDisable() {

    }
    /// <summary>
    /// Shows the left arrow once content has moved past x -11, and hides the right arrow once it
    /// has moved past x -75.
    /// </summary>
    public void showHideArrow() {
        Vector3 posContent = content.position;
        if (posContent.x < -11)
        {
            transform.Find("arrowLeft").gameObject.SetActive(true);
        }else{
            transform.Find("arrowLeft").gameObject.SetActive(false);
        }

        if (content.position.x < -75)
        {
            transform.Find("arrowRight").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("arrowRight").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// activeQuest is read for both the quest update and the gold reward before it is set to null.
    /// Doing these steps in another order would leave no quest to reward.
    /// </summary>
    public void getReward() {
        Quest quest = GameObject.Find("persistantGameObject").GetComponent<Quest>();
        Debug.Log("rewaaaaard");
        quest.SetUserQuest(quest.activeQuest, false, true, false);
        PlayerPrefs.SetString("questActive", "False");
        GameObject.Find("persistantGameObject").GetComponent<PlayerInfo>().getUpdateUserGold(quest.activeQuest.reward);
        quest.activeQuest = null;
        GameObject.Find("Menu").transform.Find("menuPlay").Find("panelQuest").Find("quest").gameObject.SetActive(false);
    }
}
