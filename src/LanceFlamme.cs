/*
 * A flamethrower hitbox, two levels below its player, that damages other players and destroys
 * bombs while overlapping them. It acts only on the client that owns the wielder. A callback
 * counter limits damage to one hit every frameRateNbrMax trigger callbacks.
 */
using UnityEngine;

public class LanceFlamme : MonoBehaviour {

    public int frameRateNbr;
    public int frameRateNbrMax;


    void OnTriggerStay2D(Collider2D other)
    {

        if (other.transform.tag == "playerCollider")
        {
            if (transform.parent.parent != other.transform.parent && frameRateNbr==0 )
                if (transform.parent.parent.GetComponent<PlayerAction>().photonView.isMine)
                {
                    other.transform.parent.GetComponent<PlayerAction>().photonView.RPC("takeDamage", PhotonTargets.All, 5,1, transform.parent.parent.GetComponent<PlayerAction>().photonView.viewID);
                }
        }else if (other.transform.tag == "bomb")
        {
            if (transform.parent.parent.GetComponent<PlayerAction>().photonView.isMine)
            {
                other.GetComponent<BombItem>().photonView.RPC("destroyIt", PhotonTargets.AllViaServer);
            }
        }
        // All overlapping colliders share this counter. With frameRateNbrMax 10, damage is sent on
        // callbacks 0, 10, 20 and so on.
        frameRateNbr++;
        if (frameRateNbr >= frameRateNbrMax)
            frameRateNbr = 0;
    }

}
