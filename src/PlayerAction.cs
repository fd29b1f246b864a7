using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerAction : Photon.MonoBehaviour {

	public AudioClip itemPickUpSound;
	public AudioClip cactusSound;
	public string playerName;
	public bool isIa;
	public bool isOwner;
	public bool isVisibleToScreen;
	public int health;
	public int healthMax = 100;
	public int nbrShield;
	public int nbrShieldMax = 3;
	public int nbrLife;
	public int score;
	public int nbrEat;
	public int limitEat = 10;
	public int[] item = new int[3];
	public bool haveLanceflamme;
	public Vector2 dir;
	public UnityEngine.UI.Button buttonShoot;
	public AudioSource source;
	public ScriptShare _s;
	private Transform eatBullets;
	private SpawnPlayer spawnPlayer;
	private List<GameObject> eatPool = new List<GameObject>();

	void Awake () 
	{
		// Instantiation data layout is [0] name, [1] skin, [2] lives and [3] computer player, as
		// SpawnPlayer packs it. Read here because MovePlayer.Start already needs isIa.
		object [] instanceData = photonView.instantiationData;
		gameObject.name=(string)instanceData[0];
		// "name - 12345" for a computer player, "pseudo " for a human: the score panels show the
		// part before '-'.
		playerName=((string)instanceData[0]).Split('-')[0].Trim();
		nbrLife=(int)instanceData[2];
		isIa=(bool)instanceData[3];
		GetComponent<Ia>().enabled=isIa;

		transform.parent=GameObject.Find("spawnPlayer").transform;
		spawnPlayer=transform.parent.GetComponent<SpawnPlayer>();
		_s=GameObject.Find("script").GetComponent<ScriptShare>();
		source=GetComponent<AudioSource>();
		eatBullets=transform.Find("EatBullets");
		health=healthMax;
	}

	void Start () 
	{
		fillEatPool();
	}

	// The owner keeps limitEat pooled orbit bottles; Eat.Start puts them inactive under
	// EatBullets. A wall destroys a thrown one, which is made again here. Data is [name, sprite,
	// sens, speed, not eatable, inactive].
	void fillEatPool()
	{
		if(photonView.isMine)
		{
			eatPool.RemoveAll(b => b==null);
			for(int i=eatPool.Count;i<limitEat;i++)
			{
				object [] data = new object[] { gameObject.name, Random.Range(0,8), Random.Range(0,2)==0?1:-1, Random.Range(100f,200f), false, false };
				eatPool.Add(PhotonNetwork.Instantiate(_s.eatSpawnTransform.name, transform.position, Quaternion.identity, 0, data));
			}
		}
	}

	bool isLocalHuman()
	{
		return !isIa && photonView.isMine;
	}

	// Carried bottles are the active children of EatBullets. They sit on the slots that
	// Eat.calculPosition spreads around the player; a new one (needToward) eases to its slot.
	void LateUpdate () 
	{
		fillEatPool();
		Eat first=null;
		nbrEat=0;
		foreach(Transform t in eatBullets)
		{
			if(t.gameObject.activeSelf)
			{
				nbrEat++;
				if(first==null)
					first=t.GetComponent<Eat>();
			}
		}
		if(first!=null)
		{
			first.calculPosition(false);
			foreach(Transform t in eatBullets)
			{
				if(!t.gameObject.activeSelf)
					continue;
				Eat e=t.GetComponent<Eat>();
				if(e.needToward)
				{
					t.position=Vector2.Lerp(t.position, e.finalPositionOnOrbit, Time.deltaTime*8f);
					if(Vector2.Distance(t.position, e.finalPositionOnOrbit)<0.05f)
						e.needToward=false;
				}
				else
					t.position=e.finalPositionOnOrbit;
			}
		}
		if(isLocalHuman())
			buttonShoot.interactable=nbrEat>0;
	}

	public void shoot()
	{
		if(nbrEat>0)
		{
			Transform bottle=null;
			foreach(Transform t in eatBullets)
			{
				if(t.gameObject.activeSelf)
					bottle=t;
			}
			bottle.GetComponent<Eat>().photonView.RPC("shoot", PhotonTargets.All, dir, nbrEat-1);
			if(isLocalHuman())
				_s.stat.nbrBottleThrow++;
		}
	}

	// The last carried bottles go back to the pool, the same ones on every client.
	void loseEat(int nbr)
	{
		for(int i=eatBullets.childCount-1;i>=0 && nbr>0;i--)
		{
			Transform t=eatBullets.GetChild(i);
			if(t.gameObject.activeSelf)
			{
				t.gameObject.SetActive(false);
				nbrEat--;
				nbr--;
			}
		}
	}

	[PunRPC]
	public void takeDamage(int damage, int nbrLose, int idAttacker)
	{
		// The RPC also reaches a dead (inactive) player, who takes no more hits (a second hit in
		// the same frame doesn't kill twice).
		if(!gameObject.activeSelf)
			return;
		if(nbrShield>0)
		{
			nbrShield--;
			return;
		}
		PlayerAction attacker=null;
		if(idAttacker!=-1)
			attacker=PhotonView.Find(idAttacker).GetComponent<PlayerAction>();

		health-=damage;
		Instantiate(_s.hitEffect, transform.position, Quaternion.identity);
		loseEat(nbrLose);
		if(isLocalHuman())
			_s.stat.nbrDamageGet+=damage;
		if(attacker!=null && attacker.isLocalHuman())
			_s.stat.nbrDamageSet+=damage;
		if(health<=0)
			die(attacker);
	}

	void die(PlayerAction attacker)
	{
		health=0;
		Instantiate(_s.dieEffect, transform.position, Quaternion.identity);
		if(attacker!=null)
		{
			// Every client runs takeDamage, so the arena leaderboard sees the same score.
			attacker.score++;
			if(attacker.isLocalHuman())
			{
				_s.stat.nbrKill++;
				_s.quest.questUpdate(0, false, 0);
				_s.quest.questUpdate(6, false, 0);
				if(attacker.haveLanceflamme)
					_s.quest.questUpdate(4, false, 0);
				if(_s.typeGame==1)
					_s.quest.questUpdate(2, false, 0);
			}
		}
		if(isLocalHuman())
		{
			_s.stat.nbrDeath++;
			// A death ends a kill streak: questUpdate counts 1 before it resets, the -1 takes it back.
			_s.quest.questUpdate(6, true, -1);
		}
		// Lives only run out in battle; the arena respawns forever.
		if(_s.typeGame!=1)
		{
			nbrLife--;
			if(photonView.isMine)
				_s.photonView.RPC("majPlayerInfoMenu", PhotonTargets.AllViaServer, playerName, nbrLife, nbrLife<=0, false);
		}
		gameObject.SetActive(false);

		if(!photonView.isMine)
			return;
		if(_s.typeGame!=1 && nbrLife<=0)
		{
			if(!isIa)
				_s.gameover=true;
			_s.photonView.RPC("majPlayer", PhotonTargets.All, _s.nbrPlayer-1, false, false);
		}
		else if(isIa)
		{
			// This object is inactive now and runs no coroutine: SpawnPlayer waits for it.
			spawnPlayer.StartCoroutine(respawnIaIn(3f));
		}
		else
			spawnPlayer.respawninTime(3, nbrLife);
	}

	IEnumerator respawnIaIn(float time)
	{
		yield return new WaitForSeconds(time);
		spawnPlayer.respawnIa(gameObject.name);
	}

	public void restartRespawn()
	{
		health=healthMax;
		nbrShield=0;
		foreach(Transform t in eatBullets)
			t.gameObject.SetActive(false);
		nbrEat=0;
		haveLanceflamme=false;
		transform.Find("mesh").Find("lanceflamme").gameObject.SetActive(false);
	}

	[PunRPC]
	public void shareShield()
	{
		if(nbrShield<nbrShieldMax)
			nbrShield++;
	}

	// heal, activeLanceFlamme and desactiveLanceFlamme are called with false by the owner, which
	// frees the item slot n (1 to 3) and sends them to everyone with true.
	[PunRPC]
	public void heal(bool rpcSend, int n)
	{
		if(rpcSend==false)
		{
			item[n-1]=0;
			photonView.RPC("heal", PhotonTargets.All, true, n);
			return;
		}
		health=healthMax;
		Instantiate(_s.healEffect, transform.position, Quaternion.identity);
	}

	[PunRPC]
	public void activeLanceFlamme(bool rpcSend)
	{
		if(rpcSend==false)
		{
			photonView.RPC("activeLanceFlamme", PhotonTargets.All, true);
			return;
		}
		haveLanceflamme=true;
		transform.Find("mesh").Find("lanceflamme").gameObject.SetActive(true);
	}

	[PunRPC]
	public void desactiveLanceFlamme(bool rpcSend, int n)
	{
		if(rpcSend==false)
		{
			item[n-1]=0;
			photonView.RPC("desactiveLanceFlamme", PhotonTargets.All, true, n);
			return;
		}
		haveLanceflamme=false;
		transform.Find("mesh").Find("lanceflamme").gameObject.SetActive(false);
	}

	public void soundItemPickUp()
	{
		source.PlayOneShot(itemPickUpSound);
	}

	public void cactusBruit()
	{
		source.PlayOneShot(cactusSound);
	}
}
