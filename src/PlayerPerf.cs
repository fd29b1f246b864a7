/*
 * Hides a player's flamethrower and overhead canvas while it is off screen and restores them when
 * it comes back, mirroring the state into PlayerAction.isVisibleToScreen.
 */
using Photon;
using UnityEngine;

public class PlayerPerf : Photon.MonoBehaviour
{
    private Transform p;
    private Transform lanceFlamme;
    private GameObject canvasC;
    public bool isVisibleToScreen;
    void Start()
    {
        p = this.transform.parent;
        lanceFlamme = p.Find("mesh").Find("lanceflamme");
        canvasC = p.Find("CanvasPlayer").gameObject;
        // Unity sends visibility callbacks only on change, so a sprite that starts hidden is
        // handled by calling the handler directly.
        if(!p.Find("mesh").GetComponent<SpriteRenderer>().isVisible)
        {
            OnBecameInvisible();
        }
    }
    void OnBecameVisible()
    {
        // Remote players snap to their last network position when seen again.
        if(!p.GetComponent<MovePlayer>().photonView.isMine)
            p.transform.position = p.GetComponent<MovePlayer>().realPosition;
        if (p.GetComponent<PlayerAction>().haveLanceflamme)
            lanceFlamme.gameObject.SetActive(true);
        
        p.GetComponent<PlayerAction>().isVisibleToScreen = true;
        
        canvasC.SetActive(true);
       
        isVisibleToScreen = true;
    }
    void OnBecameInvisible()
    {
        lanceFlamme.gameObject.SetActive(false);
        
        canvasC.SetActive(false);
        isVisibleToScreen = false;
        
        p.GetComponent<PlayerAction>().isVisibleToScreen = false;
    }
}
