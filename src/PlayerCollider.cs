using UnityEngine;

/// <summary>
/// On the player's "playerCollider" child: eats the bottles it touches and shows floating texts
/// over the player.
/// </summary>
public class PlayerCollider : MonoBehaviour {

	private PlayerAction pa;
	private Transform eatBullets;

	void Start () 
	{
		pa=transform.parent.GetComponent<PlayerAction>();
		eatBullets=transform.parent.Find("EatBullets");
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// Only the owner's client eats, and only below limitEat.
		if(other.transform.tag=="eat" && pa.photonView.isMine && pa.nbrEat<pa.limitEat)
		{
			Eat e=other.GetComponent<Eat>();
			// Another player may have hidden it earlier in this frame.
			if(!e.isEatable || !other.gameObject.activeSelf)
				return;
			// One of the owner's pooled orbit bottles that is not carried is shown.
			foreach(Transform t in eatBullets)
			{
				if(!t.gameObject.activeSelf)
				{
					// Hidden for all; the master brings it back 4 to 8 s later.
					e.photonView.RPC("rpcChangeActive", PhotonTargets.All, false);
					Eat orbit=t.GetComponent<Eat>();
					orbit.photonView.RPC("rpcChangeActive", PhotonTargets.All, true);
					orbit.calculPosition(true);
					pa.nbrEat++;
					if(!pa.isIa)
						pa._s.quest.questUpdate(3, false, 0);
					break;
				}
			}
		}
	}

	public void hudTextInfo2(string text, bool alert)
	{
		HUDTextInfo info = new HUDTextInfo(transform, text);
		if(alert)
			info.Color = Color.red;
		bl_UHTUtils.GetHUDText.NewText(info);
	}
}
