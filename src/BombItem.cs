/*
 * Drives a networked bomb that wanders, homes in on players, and explodes on contact or after 20
 * seconds. Only the owning client steers it. From Start it raises the speed and picks a new target
 * once a second, and moveBomb walks toward that target each frame. Other clients only get position
 * and heading through OnPhotonSerializeView, and Update interpolates between packets. Each end
 * goes through the destroyIt RPC, which plays the explosion where the bomb is still active and
 * lets the owner remove the network object.
 */
using UnityEngine;


public class BombItem : Photon.MonoBehaviour {

	public AudioClip explodeSound;

	private Transform fuzeAnim;
	Vector2 targetBomb;
	Vector2 realPosition = Vector2.zero;
	Vector2 positionAtLastPacket = Vector2.zero;
	float speed;
	Vector2 dir;
	double currentTime = 0;
	double currentPacketTime = 0;
	double lastPacketTime = 0;
	double timeToReachGoal = 0;
	Vector2 dirInNetwork;

	// Use this for initialization
	void Start ()
	{
		positionAtLastPacket=transform.position;
		realPosition=transform.position;
		targetBomb=transform.position;
		fuzeAnim=transform.Find("fuzeAnim");
		// Unity reports visibility only when it changes, so the fuse animation is hidden here if
		// the bomb starts off screen.
		if(!GetComponent<SpriteRenderer>().isVisible)
			fuzeAnim.gameObject.SetActive(false);
		if(photonView.isMine)
		{
			// Speed starts at 0, so the bomb stays still for the first second; after that it gains
			// 0.4 per second, for example 2.0 after five seconds.
			InvokeRepeating("speedUp",1,1);
			InvokeRepeating("moveRandom",1,1);
			Invoke("destroyItOnServer",20);
		}
	}

	void destroyItOnServer()
	{
		photonView.RPC("destroyIt",PhotonTargets.AllViaServer);
	}

	void speedUp()
	{
		speed+=0.4f;
	}

	public void explode()
	{
		//sounds
		Transform explosion = Instantiate(GameObject.Find("script").GetComponent<ScriptShare>().explosion, transform.position, Quaternion.identity) as Transform;
		explosion.GetComponent<AudioSource>().PlayOneShot(explodeSound);
		
		//on met temporairement inactif
		gameObject.SetActive(false);
	}
	
	[PunRPC]
	public void destroyIt()
	{
		// On the client that hit the bomb, explode has already deactivated it, so the RPC coming
		// back does not play a second explosion there.
		if(gameObject.activeSelf)
			explode ();
		if(photonView.isMine)
			PhotonNetwork.Destroy(gameObject);	
	}

	void OnCollisionEnter2D(Collision2D other)
	{
		if(other.transform.tag=="player" && other.transform.GetComponent<PlayerAction>().photonView.isMine)
		{
			explode();	
			photonView.RPC("destroyIt",PhotonTargets.AllViaServer);
		}
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.transform.tag=="eat" && other.transform.GetComponent<Eat>().isProjectile && other.transform.GetComponent<Eat>().photonView.isMine){
			other.transform.GetComponent<Eat>().photonView.RPC("destroyPooling", PhotonTargets.AllViaServer);
			explode();	
			photonView.RPC("destroyIt",PhotonTargets.AllViaServer);
		}
	}

	void OnBecameVisible()
	{
		fuzeAnim.gameObject.SetActive(true);
	}

	void OnBecameInvisible()
	{
		fuzeAnim.gameObject.SetActive(false);
	}

	void moveRandom()
	{
		int i=0;
		float r1;
		float r2;
		// Each axis gets an offset of 2 to 6 units with a random sign. Up to 10 more draws are
		// tried while a wall lies on the straight path, and the last draw is kept even if it is
		// still blocked.
		if(Random.Range(0,2)!=0)
			r1=Random.Range(2f,6f);
		else
			r1=Random.Range(-2f,-6f);
		if(Random.Range(0,2)!=0)
			r2=Random.Range(2f,6f);
		else
			r2=Random.Range(-2f,-6f);
		Vector2 target=new Vector2(r1,r2)+(Vector2)transform.position;
		while(obstacleOnRoad(target) && i<10)
		{
			if(Random.Range(0,2)!=0)
				r1=Random.Range(2f,6f);
			else
				r1=Random.Range(-2f,-6f);
			if(Random.Range(0,2)!=0)
				r2=Random.Range(2f,6f);
			else
				r2=Random.Range(-2f,-6f);
			target=new Vector2(r1,r2)+(Vector2)transform.position;
			i++;
		}
		targetBomb=target;

		// Runs last so that a reachable player spawn, when one is found, overrides the random
		// target.
		searchEnnemy();
	}

	bool obstacleOnRoad(Vector2 destination)
	{
		Vector2 direction=(destination - (Vector2)transform.position).normalized;
		float distance=Vector2.Distance(destination, (Vector2)transform.position);
		RaycastHit2D hit=Physics2D.Raycast((Vector2)transform.position,direction, distance);
		if(hit.collider!=null && hit.collider.transform.tag=="wall")
			return true;
		return false;
	}

	void moveBomb()
	{
		Vector2 direction=(targetBomb - (Vector2)transform.position).normalized;
		dir=direction;
		transform.position = Vector2.MoveTowards(transform.position, targetBomb, Time.deltaTime * speed);
		float angle=Mathf.Atan2(direction.y,direction.x)*Mathf.Rad2Deg;
		// The 40 degree offset and the 4.5 turn rate are repeated in the remote branch of Update,
		// so both sides show the same heading.
		transform.rotation=Quaternion.Slerp(transform.rotation, Quaternion.AngleAxis(angle-40,Vector3.forward), Time.deltaTime * 4.5f);
	}

	void searchEnnemy()
	{
		Transform listSpawn=GameObject.Find("spawnPlayer").transform;
		float distance=0;
		Transform nearestToReach=null;
		for(int i=0;i<listSpawn.childCount;i++)
		{
			Transform t=listSpawn.GetChild(i);
			if(!t.gameObject.activeSelf)
				continue;
			float d=Vector2.Distance(t.position,transform.position);
			// A distance of 0 means nothing has been chosen yet; a nearer candidate is kept only
			// if canHitEnnemy confirms a clear line to it.
			if(distance==0 || d < distance)
			{
				if(canHitEnnemy(t))
				{
					distance=d;
					nearestToReach=t;
				}
			}
		}

		if(nearestToReach!=null)
			targetBomb=(Vector2)nearestToReach.position;
	}

	bool canHitEnnemy(Transform e)
	{
		Vector2 direction=((Vector2)e.position - (Vector2)transform.position).normalized;
		float distance=Vector2.Distance((Vector2)e.position, (Vector2)transform.position);
		// Only the first collider along the line counts, so anything other than a playerCollider
		// in between, such as a wall, rules the target out.
		RaycastHit2D hit=Physics2D.Raycast((Vector2)transform.position,direction, distance);
		if(hit.collider!=null && hit.collider.transform.tag=="playerCollider")
			return true;
		return false;
	}

	// Update is called once per frame
	void Update () 
	{
		if(photonView.isMine)
			moveBomb ();
		else
		{
			timeToReachGoal = currentPacketTime - lastPacketTime;
			currentTime += Time.deltaTime;
			
			//update remote player
			transform.position = Vector2.Lerp(positionAtLastPacket, realPosition, (float)(currentTime / timeToReachGoal));

			float angle=Mathf.Atan2(dirInNetwork.y,dirInNetwork.x)*Mathf.Rad2Deg;
			transform.rotation=Quaternion.Slerp(transform.rotation, Quaternion.AngleAxis(angle-40,Vector3.forward), Time.deltaTime * 4.5f);
		}
	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			//We own this player: send the others our data
			stream.SendNext((Vector2)transform.position);
			stream.SendNext(dir);
		}
		else
		{
			//Network player, receive data
			currentTime = 0.0;
			// The start point is the position shown when the packet arrives, so an unfinished
			// interpolation continues from where it stands. Reads must follow the owner's send
			// order: position, then direction.
			positionAtLastPacket = (Vector2)transform.position;
			realPosition = (Vector2)stream.ReceiveNext();
			lastPacketTime = currentPacketTime;
			currentPacketTime = info.timestamp;
			dirInNetwork=(Vector2)stream.ReceiveNext();
		}
	}
}
