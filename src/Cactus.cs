/*
 * While an object tagged player stays in contact, only its owning client calls cactusBruit and
 * sends takeDamage to all clients, once per frameRateNbrMax stay callbacks.
 */
using UnityEngine;

public class Cactus : MonoBehaviour {

	public int frameRateNbr;
	public int frameRateNbrMax;

	// Use this for initialization
	void Start () {
	
	}

	void OnCollisionStay2D(Collision2D other){
		if(other.transform.tag == "player" && frameRateNbr == 0)
		{
			if(other.transform.GetComponent<PlayerAction>().photonView.isMine)
			{
				other.transform.GetComponent<PlayerAction>().cactusBruit();
				other.transform.GetComponent<PlayerAction>().photonView.RPC("takeDamage", PhotonTargets.All, 4, 1, -1);
			}
		}
		// The counter advances on every stay callback from any collider, so all contacts share one
		// damage cycle.
		frameRateNbr += 1;
		if(frameRateNbr >= frameRateNbrMax)
		{
			frameRateNbr = 0;
		}
	}

}
