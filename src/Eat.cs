/*
 * Controls one networked bottle that lies on the map as a pickup, circles its owner in orbit, or
 * flies as a projectile. Start reads the Photon instantiation data to choose its parent, sprite,
 * spin and initial state. Orbit slots are spread over the active siblings under the owner's
 * EatBullets object. shoot turns one bottle into a projectile. A wall hit, a player hit or the 0.7
 * s timer returns it to the hidden orbit pool through placeOnOrbit.
 */
using UnityEngine;

public class Eat : Photon.MonoBehaviour {

	public bool isVisibleToScreen;
	public AudioClip shootSound;
	public AudioClip explodeSound;
	public Transform flameBottle;
	public Sprite[] spriteList;
	public int nbrSpriteChoose;
	public int damage;
	public float radius;
	public float rotationSpeed;
	public float projectileSpeed;
	public bool isProjectile;
	public bool isOrbit;
	public bool isEatable;
	public Transform owner;
	public int sens;
	public float speedRotate;
	public Vector2 finalPositionOnOrbit;
	public Vector2 finalPositionOnShoot;
	public bool needToward;
	private AudioSource source;
	Vector3 zAxis = new Vector3(0,0,1);

	// Use this for initialization
	void Start () 
	{
		// Data slots: 0 is the owner object's name, 1 the sprite index, 2 the spin sign, 3 the
		// spin speed, 4 whether it is a pickup, and 5 its initial active state.
		object [] instanceData = photonView.instantiationData;
		transform.parent=GameObject.Find("spawnEat").transform;
		isEatable=(bool)instanceData[4];
		
		//enfant du player au debut
		if(!isEatable && !isProjectile)
		{
			transform.parent=GameObject.Find((string)instanceData[0]).transform.Find("EatBullets");
			owner=transform.parent.parent;
		}
		
		nbrSpriteChoose=(int)instanceData[1];
		transform.Find("mesh").GetComponent<SpriteRenderer>().sprite=spriteList[(int)instanceData[1]];
		
		sens=(int)instanceData[2];
		speedRotate=(float)instanceData[3];
		if(!isEatable)
			placeOnOrbit();
		
		gameObject.SetActive((bool)instanceData[5]);
	}

	int childCountActive()
	{
		int nbr=0;
		foreach(Transform t in transform.parent)
		{
			if(t.gameObject.activeSelf)
				nbr++;
		}
		return nbr;
	}

	public int getOrder()
	{
		int i=0;
		foreach(Transform t in transform.parent)
		{
			if(t==transform)
				break;
			if(t.gameObject.activeSelf)
				i++;
		}
		
		return i;
	}
	
	/// <summary>
	/// Returns the nbr-th active sibling counting from 0, or null if fewer are active. It filters
	/// the same way as childCountActive, so the indices stay in step.
	/// </summary>
	Transform getChildOrderNbr(int nbr)
	{
		int i=0;
		foreach(Transform t in transform.parent)
		{
			if(t.gameObject.activeSelf)
			{
				if(i==nbr)
					return t;
				else
					i++;
			}
		}
		
		return null;
	}

	public void calculPosition(bool newEat)
	{
		if(isProjectile && isOrbit)
			return;
		
		int nbr=childCountActive();
		// Slots are evenly spaced clockwise from +y, since x uses sine and y uses cosine. With 4
		// active and radius r they fall at (0,r), (r,0), (0,-r) and (-r,0) around the owner. With
		// none active the loop does not run.
		float nbrdiv=360f / nbr;
		float alpha=0;
		Vector2 point=owner.position;
		for(int i=0;i<nbr;i++)
		{
			Vector2 newPosition;
			newPosition.x= point.x + radius * Mathf.Sin(alpha * Mathf.Deg2Rad);
			newPosition.y= point.y + radius * Mathf.Cos(alpha * Mathf.Deg2Rad);
			getChildOrderNbr(i).GetComponent<Eat>().finalPositionOnOrbit=newPosition;
			alpha+=nbrdiv;

			if(newEat)
			{
				getChildOrderNbr(i).GetComponent<Eat>().needToward=true;
			}
		}
	}

	public void placeOnOrbit()
	{
		if(owner==null)
			return;
		isProjectile=false;
		transform.parent=owner.transform.Find("EatBullets");
		transform.position=transform.parent.position;
		transform.rotation=Quaternion.identity;
		flameBottle.gameObject.SetActive(true);
		GetComponent<BoxCollider2D>().enabled=false;
		isOrbit=true;
		// The bottle ends inactive with its collider off, ready to be reused.
		gameObject.SetActive(false);
	}

	[PunRPC]
	public void shoot(Vector2 d, int nbrEat)
	{
		owner.GetComponent<PlayerAction>().nbrEat=nbrEat;
		GetComponent<BoxCollider2D>().enabled=true;
		isOrbit=false;
		isProjectile=true;
		dir=d;
		transform.position=owner.position;
		transform.rotation=Quaternion.identity;
		transform.parent=GameObject.Find("projectiles").transform;
		// Update moves it toward a point 100 times d past the owner until destroyOnTime brings it
		// back. CancelInvoke drops a timer left over from an earlier shot.
		finalPositionOnShoot = (Vector2)owner.position + dir*100;
		owner.GetComponent<PlayerAction>().source.PlayOneShot(shootSound);
		CancelInvoke();
		Invoke("destroyOnTime",0.7f);
	}

	void destroyOnTime()
	{
		if(PhotonNetwork.isMasterClient || photonView.isMine)
			photonView.RPC("destroyPooling",PhotonTargets.AllViaServer);
	}

	Vector2 dir;

	// Update is called once per frame
	void Update () 
	{
		if(isProjectile)
		{
			transform.position = Vector2.MoveTowards(transform.position, finalPositionOnShoot, Time.deltaTime * projectileSpeed);
			if(isVisibleToScreen)
				transform.RotateAround(transform.position,zAxis * sens, rotationSpeed * 3 *Time.deltaTime);
		}else if(isEatable && isVisibleToScreen)
		{
			transform.Rotate(0,0,sens*speedRotate*Time.deltaTime);
		}
	}

	public void explodeEffect()
	{
		finalPositionOnShoot=transform.position;
		Transform explosion = Instantiate(GameObject.Find("script").GetComponent<ScriptShare>().explosionBottle, transform.position, Quaternion.identity) as Transform;
		explosion.GetComponent<AudioSource>().PlayOneShot(explodeSound);
		placeOnOrbit();
	}
	
	public void explodeNetwork()
	{
		finalPositionOnShoot=transform.position;
		placeOnOrbit();
	}

	[PunRPC]
	public void destroyPooling()
	{
		// Clients that already ran explodeEffect on the hit are no longer projectiles, so they
		// skip this; the others return the bottle without an effect.
		if(gameObject.activeSelf && isProjectile)
			explodeNetwork();
	}

	
	void OnTriggerEnter2D(Collider2D other)
	{
		if(!isProjectile)
			return;
		if(other.transform.tag=="wall")
		{
			explodeEffect();
			if(photonView.isMine)
				photonView.RPC("destroyPooling",PhotonTargets.AllViaServer);
		}else if(other.transform.tag=="playerCollider" && owner != other.transform.parent)
		{
			explodeEffect();
			if(photonView.isMine){
				// Every client plays the effect, but only the owner sends damage. The damage is an
				// int from damage-5 to damage+4, because int Range excludes its maximum, and it
				// goes with the shooter's view ID.
				other.transform.parent.GetComponent<PlayerAction>().photonView.RPC("takeDamage",PhotonTargets.All,Random.Range(damage-5,damage+5),1, owner.GetComponent<PlayerAction>().photonView.viewID);
				photonView.RPC("destroyPooling",PhotonTargets.AllViaServer);
			}
		}
	}
	
	[PunRPC]
	public void rpcChangeActive(bool active)
	{
		// Only the master client, and only on deactivation, hands this bottle and a random 4 to 8
		// s delay to ScriptShare.
		if(PhotonNetwork.isMasterClient && !active)
			GameObject.Find("script").GetComponent<ScriptShare>().startMyCoroutineHere(Random.Range(4f,8f), transform);
		gameObject.SetActive(active);
	}
	
	public void majEatFast()
	{
		int cpt=childCountActive();
		if(isOrbit)
		{
			calculPosition(true);
			for(int j=0;j<cpt;j++)
			{
				getChildOrderNbr(j).position=getChildOrderNbr(j).GetComponent<Eat>().finalPositionOnOrbit;
			}
		}
	}
}
