/*
 * Shows an arrow toward the nearest other player, but only for the local human owner and only when
 * every other player is at least 9 units away. Every 7 s it picks that target and makes the image
 * opaque. Every 0.3 s it hides the arrow once a player comes within 9 units or 1.5 s have passed
 * since the target was picked. Update meanwhile slides the arrow 3 units out from the owner and
 * turns it toward the stored angle.
 */
using UnityEngine;

public class IndicatorEnemy : MonoBehaviour {

    Transform spawnPlayer;
    Transform owner;

    float angle;
    Transform ennemy;

    Vector2 dir;

    float t = 0;
	// Use this for initialization
	void Start () {
        // Transparent until a target is chosen.
        GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 0);
        
        spawnPlayer = GameObject.Find("spawnPlayer").transform;

        // The arrow's grandparent is the player object it belongs to.
        owner = transform.parent.parent;
        if (owner.GetComponent<PlayerAction>().isOwner && owner.GetComponent<PhotonView>().isMine && !owner.GetComponent<PlayerAction>().isIa)
        {
            // Both timers first run after 5 seconds.
            InvokeRepeating("hideOnScreen", 5, 0.3f);
            InvokeRepeating("indicRepeat", 5, 7);
        }
        else
            gameObject.SetActive(false);
	}
    void hideOnScreen()
    {
        foreach (Transform item in spawnPlayer)
        {
            // A player within 9 units clears the target, so the arrow is hidden at the end of this
            // check.
            if (item.gameObject.activeSelf && !item.GetComponent<PlayerAction>().isOwner)
            {
                float distanceBetweenPlayers = Vector2.Distance(item.position, owner.position);

                if (distanceBetweenPlayers < 9)
                {
                    ennemy = null;
                    break;
                }
            }
        }

        if (ennemy == null || t > 1.5f)
            GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 0);

    }
    void indicRepeat()
    {
        ennemy = null;

        float nearest=-1;

        foreach (Transform item in spawnPlayer)
        {
            if (item.gameObject.activeSelf && !item.GetComponent<PlayerAction>().isOwner)
            {
                float distanceBetweenPlayers = Vector2.Distance(item.position, owner.position);

                // Any player closer than 9 ends the search with no target, even after a farther
                // one was picked. Distances 12 and 20 point at the 12 one; distances 12 and 5 give
                // no arrow.
                if (nearest == -1 || distanceBetweenPlayers < nearest)
                {
                    if (distanceBetweenPlayers >= 9)
                    {
                        nearest = distanceBetweenPlayers;
                        ennemy = item;
                    }
                }
                
                if (distanceBetweenPlayers < 9)
                {
                    ennemy = null;
                    break;
                }

            }
        }
        if (ennemy != null)
        {
            t = 0;
            dir = (Vector2)ennemy.position - (Vector2)owner.position;
            dir = dir.normalized;
            // Angle in degrees from the +x axis; dir (0,1) gives 90.
            angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 1);
        }
        else
            GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 0);
    
    }

	// Update is called once per frame
	void Update () {

        // Once t passes 1.5 the arrow keeps moving with the last dir and angle, although its image
        // is hidden.
        if (ennemy != null || t>1.5f)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.AngleAxis(angle, Vector3.forward), Time.deltaTime * 5);
            // The fixed 0.1 lerp factor is applied per frame, so the catch-up speed depends on
            // frame rate.
            transform.position = Vector2.Lerp(transform.position, ((Vector2)owner.position + 3 * dir), 0.1f);
            t += Time.deltaTime;
        }
	}
}
