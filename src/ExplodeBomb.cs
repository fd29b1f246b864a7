/*
 * Each client checks only its own player, with damage 180 - (d - 0.3) * 75. For example, d = 1.3
 * gives 105 damage and lose 10, and the damage reaches 0 at d = 2.7.
 */
using UnityEngine;

public class ExplodeBomb : Photon.MonoBehaviour 
{
	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.transform.tag=="playerCollider" && other.transform.parent.GetComponent<PhotonView>().isMine)
		{
			float dist=Vector2.Distance(other.transform.parent.position,transform.position)-0.3f;
			float damage=180-dist*75;
			if(damage<0)
				damage=0;
			float lose=0;
			if(damage>0)
				lose=(damage/10);
			other.transform.parent.GetComponent<PlayerAction>().photonView.RPC("takeDamage",PhotonTargets.All,(int)damage,(int)lose, -1);
		}
	}
}
