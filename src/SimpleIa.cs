/*
 * Controls a computer player. A repeating decision call either shoots, when it holds bullets and
 * another player lies straight ahead, or picks the nearest eatable food as its target. Update
 * moves the body toward that target, keeps a facing direction that is shared with PlayerAction,
 * and makes the head trail and turn toward it.
 */
using UnityEngine;

public class SimpleIa : MonoBehaviour
{
    public Transform target;

    float step;
    public Vector2 dir = new Vector2();

    private Transform head;
    private Transform listEat;
    private Transform eatBullets;
    void Start()
    {
        eatBullets = transform.Find("EatBullets");
        head = this.gameObject.transform.Find("head").transform;
        step = 1.5f;
        // The decision interval is drawn once, between 0.7 and 1.6 seconds, so each bot keeps its
        // own steady pace.
        InvokeRepeating("doIa", 0.1f, Random.Range(0.7f, 1.6f));
        listEat = GameObject.Find("spawnEat").transform;
    }

    /// <summary>
    /// Scans the children of spawnEat, skipping inactive objects, objects with no Eat component,
    /// and food that is not eatable. It keeps the nearest one as target, and clears the target when
    /// none qualifies.
    /// </summary>
    bool collectEat() {
        float minDist = 0;
        Transform closestEat = null;
        for (int i = 0; i < listEat.childCount; i++)
        {
            Transform eat = listEat.GetChild(i);
            if (!eat.gameObject.activeSelf)
                continue;

            if (!eat.GetComponent<Eat>())
                continue;

            if (!eat.GetComponent<Eat>().isEatable)
                continue;
            float dist = Vector2.Distance(eat.position, transform.position);
            // minDist of 0 marks that no candidate has been found yet.
            if (minDist == 0 || dist < minDist)
            {
                minDist = dist;
                closestEat = eat;
            }
        }
        if (closestEat != null)
        {
            target = closestEat;
            return true;
        }
        target = null;
        return false;
    }

    void moveToTarget() {

    }

    /// <summary>
    /// Shooting takes priority over looking for food. A new target is chosen only when the current
    /// one has been cleared.
    /// </summary>
    void doIa() {
        PlayerAction playerAction = GetComponent<PlayerAction>();
        if (eatBullets.childCount > 0 && canHitEnnemy())
        {
            playerAction.shoot();
            return;
        }
        if (target == null)
        {
            collectEat();
            return;
        }

        
    }

    void Update()
    {
        if (target != null && target.gameObject.activeSelf)
        {
            // The body moves at 1.5 units per second. dir becomes the unit vector from the body
            // toward the target, and it keeps its old value once the body reaches the target.
            transform.position = Vector3.MoveTowards(transform.position, target.position, step * Time.deltaTime);
            Vector2 dirr = (transform.position - target.transform.position).normalized * -1;
            if (dirr != Vector2.zero)
            {
                dir = dirr;
                GetComponent<PlayerAction>().dir = dir;
            }

        }
        else {
            target = null;
        }

        // The head is pulled toward a point one unit ahead of the body along dir, and it turns to
        // face dir at a rate set by deltaTime × 5.
        head.position = Vector2.MoveTowards(head.position, transform.position + (Vector3)dir, 5 * Time.deltaTime);
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        head.rotation = Quaternion.Slerp(head.rotation, Quaternion.AngleAxis(angle, Vector3.forward), Time.deltaTime * 5f);
    }

    bool canHitEnnemy()
    {
        // Looks 5 units along the facing direction and ignores hits on this bot's own transform.
        RaycastHit2D[] hitPlayer = Physics2D.RaycastAll(transform.position, dir, 5);
        foreach (RaycastHit2D h in hitPlayer)
        {
            if (h.transform.tag == "player" && h.transform != transform)
            {
                return true;
            }
        }
        return false;
    }

}
