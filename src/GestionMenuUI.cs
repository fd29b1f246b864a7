/*
 * Toggles a shop panel and a stats panel so that opening one starts the slide-out of the other,
 * and closing a panel plays its slide-out before deactivating it. The two flags record which panel
 * was last asked to be open, not whether it is still animating out.
 */
using UnityEngine;
using System.Collections;

public class GestionMenuUI : MonoBehaviour {

    public GameObject shop;
    public GameObject stat;

    private bool shopActive = false;
    private bool statActive = false;

    /// <summary>
    /// Plays the slide-out animation, then deactivates the panel half a second later.
    /// </summary>
    private IEnumerator unactiveMe(GameObject panel, bool playAnim){
        // When playAnim is false, the panel simply disappears after the same half-second wait.
        if(playAnim)
            panel.GetComponent<GUIAnimFREE>().MoveOut(GUIAnimSystemFREE.eGUIMove.SelfAndChildren);
        
        yield return new WaitForSeconds(0.5f);
        panel.SetActive(false);
    }

    /// <summary>
    /// A second click while the shop is open closes it; otherwise the shop opens and the stats
    /// panel is sent out if it was open.
    /// </summary>
    public void buttonShopClick(){

        if(shopActive){
            StartCoroutine(unactiveMe(shop,true));
            shopActive = false;
        }else{

            if(statActive){
                StartCoroutine(unactiveMe(stat, true));

            }

            statActive = false;
            shopActive = true;
            shop.SetActive(true);
            shop.GetComponent<GUIAnimFREE>().MoveIn(GUIAnimSystemFREE.eGUIMove.SelfAndChildren);
        }

    }

    /// <summary>
    /// Mirror of buttonShopClick with the roles of the two panels swapped.
    /// </summary>
    public void hideShowMenuStats(){
        if(statActive){
            StartCoroutine(unactiveMe(stat, true));
            statActive = false;
        }else{

            if(shopActive){
                StartCoroutine(unactiveMe(shop, true));
            }

            statActive = true;
            stat.SetActive(true);

            shopActive = false;

            stat.GetComponent<GUIAnimFREE>().MoveIn(GUIAnimSystemFREE.eGUIMove.SelfAndChildren);
        }
    }

   
}
