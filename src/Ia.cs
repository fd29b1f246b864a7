/*
 * Drives a bot player on the master client. A repeating timer chooses between collecting food or
 * items and chasing the nearest player, based on how much food the bot holds. It then hands a grid
 * path to MovePlayer. Targets the bot got stuck on are remembered and skipped, and held items are
 * used on each tick. World positions are shifted by half the map size to index the pathfinding
 * grid and shifted back afterwards.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using NesScripts.Controls.PathFind;

public class Ia : Photon.PunBehaviour {

	PlayerAction pa;
	MovePlayer mp;


	public float distanceMaxEat = 10;
	public float distanceMaxEnnemy = 8;
	public Transform eatTarget;
	public Transform ennemytarget;


	Transform listEat;
	Transform listPlayer;
	GameObject playerCollider;

	/// <summary>
	/// targetToEvite only grows, so a food or item the bot once failed to reach stays skipped for
	/// this bot.
	/// </summary>
	List<Point> path; List<Transform> targetToEvite; 

	Point _from, _to;
	  
	/// <summary>
	/// Counted down on each iaAction tick; while it is positive, searchEnnemy refuses to chase.
	/// </summary>
	int cantattackennemy = 0;

	/// <summary>
	/// Sentinel for "no previous tick yet", so the stuck check is skipped on the first call.
	/// </summary>
	Vector2 oldPosition = new Vector2 (-500,-500);


	void Start () {
		targetToEvite = new List<Transform> ();
		pa = GetComponent<PlayerAction> ();
		mp = GetComponent<MovePlayer> ();

		playerCollider = transform.Find ("playerCollider").gameObject;

		listEat = GameObject.Find ("spawnEat").transform;
		listPlayer = GameObject.Find ("spawnPlayer").transform;
		 
		// The first call waits 4.5 s when typeGame is 0, otherwise a random 0.3 to 1.5 s; the
		// repeat interval is also random per bot.
		InvokeRepeating ("iaAction",pa._s.typeGame!=0?Random.Range (0.3f,1.5f):4.5f, Random.Range (0.3f,0.9f));

	}
	/// <summary>
	/// Returns true when the nearest active human is at least 50 units away. If no human is found,
	/// nearestPlayer stays 0 and the result is false.
	/// </summary>
	bool iaIsToFarForHuman(){
		float nearestPlayer = 0;
		for (int i = 0; i < listPlayer.childCount; i++) {
			Transform player = listPlayer.GetChild(i);
			if(player.transform==transform || !player.gameObject.activeSelf ||player.GetComponent<PlayerAction>().isIa)
				continue;

			float distanceBetweenPlayers = Vector2.Distance(player.position, transform.position);
			if(distanceBetweenPlayers<nearestPlayer || nearestPlayer==0){
				nearestPlayer=distanceBetweenPlayers;
			}
				
		}

		if (nearestPlayer<50)
			return false;
		return true;
	}
	void iaAction(){
		// Decremented on every client before the master-client check, so the cooldown keeps
		// falling everywhere.
		cantattackennemy--;
		if (!PhotonNetwork.isMasterClient)
			return;
		// Moving under 0.5 units since the last tick counts as stuck. A food target is
		// blacklisted. With an enemy target instead, the bot shoots twice if it holds more than 3
		// food, pauses chasing for 3 ticks, and drops the target.
		if (oldPosition != new Vector2(-500,-500) && Vector2.Distance(oldPosition, transform.position) < 0.5f) {
			if(eatTarget!=null || ennemytarget!=null){
				if(eatTarget!=null)
				targetToEvite.Add(eatTarget);
				else{
					if(pa.nbrEat>3){
						pa.shoot();
						pa.shoot();
						cantattackennemy=3;
					}
					ennemytarget=null;
				}
			}


			
		}
		oldPosition = transform.position;


		

		// With no food the bot only gathers. From 2 food up to below limitEat it prefers chasing a
		// player; with exactly 1 it gathers. At or above the limit it hunts, or shoots and gathers
		// when nobody is in range.
		if (pa.nbrEat <= 0) {
			searchItemOrEat();
		}else if(pa.nbrEat > 0 && pa.nbrEat < pa.limitEat){
			if(pa.nbrEat >= 2){
				if (!searchEnnemy())
					searchItemOrEat();
			}else{
					searchItemOrEat();
			}

		}else {
			if(!searchEnnemy()){
				pa.shoot();
				searchItemOrEat();
			}
		}



		if(pa.item.Length>0){

			useItem(false);
		}


	}
	/// <summary>
	/// In the first loop, heal is called on the second and later potion slots whatever the health;
	/// for example item {1,1,0} heals with slot 2. The second loop heals from potions when below
	/// max, starts the flamethrower only if flameUsable, and drops any bomb.
	/// </summary>
	public void useItem(bool flameUsable=false){

		int itemHealCount = 0;
		for (int i=0; i<pa.item.Length;i++){
			if(pa.item[i]==1)
				itemHealCount++;
			if(itemHealCount>1 && pa.item[i]==1){
				pa.heal(false, i+1);
			}
		}
		
		for (int i=0; i<pa.item.Length;i++){

			if(pa.item[i]==1)
				if(pa.health<pa.healthMax){
					pa.heal(false,i+1);
				}

			if(pa.item[i]==2){
				if(flameUsable){

				StartCoroutine(cooldownLanceFlamme(7,i+1));
					pa.activeLanceFlamme(false);
				}
			}
			if(pa.item[i]==4){
				pa.item[i]=0;
				// The bomb spawns 1.3 to 1.8 units behind the bot, opposite its movement
				// direction.
				Vector3 pos = transform.position-mp.dir.normalized*Random.Range(1.3f,1.8f);
				PhotonNetwork.Instantiate(pa._s.bombItem.name, pos, pa._s.bombItem.rotation,0);
			}
		}
	}
	/// <summary>
	/// Polls every 0.05 s until c seconds have passed, then turns off the flamethrower for slot n.
	/// </summary>
	IEnumerator cooldownLanceFlamme(float c, int n){

		float t = 0;
		float endTime = c + Time.time;
		while (t < endTime) {
			yield return new WaitForSeconds(0.05f);
			
				t = Time.time;
			}
		pa.desactiveLanceFlamme (false,n);
	}

	void searchItemOrEat(){
		Transform nearest = null;
		float nearestT = 0;
		for (int i = 0; i < listEat.childCount; i++) {
			Transform eat = listEat.GetChild(i);

			if(!eat.gameObject.activeSelf)
				continue;





			// Candidates are items, or Eat objects flagged isEatable, within distanceMaxEat that
			// are not blacklisted.
			if((eat.tag=="item" || ( eat.GetComponent<Eat>() && eat.GetComponent<Eat>().isEatable)) && !targetToEvite.Contains(eat)){



				float d = Vector2.Distance(eat.position, transform.position);
					if((nearestT==0 || d < nearestT) && d <= distanceMaxEat){
						nearest=eat;
						nearestT=d;
					}
			}
		}
		// Keeping the same target avoids recomputing the path on each tick.
		if (eatTarget != null && eatTarget == nearest)
			return;
		if (nearest != null) {
	
			setPathIa(nearest, false);
		}
		// Any enemy target is dropped, even when no food was found.
		ennemytarget=null;
		
	}
	void setPathIa(Transform t, bool isEnnemy)
	{
		// The grid starts at 0 while the world is centred on the origin. For example, mapSize 100
		// gives an offset of 50, so world x -3.7 casts to -3 and maps to cell 47.
		int mapOffset = pa._s.mapSize/2;
		if(!isEnnemy)
			eatTarget = t;
		else
			ennemytarget = t;
		_from = new Point ((int)transform.position.x + mapOffset, (int)transform.position.y+ mapOffset);
		_to = new Point ((int)t.position.x+ mapOffset, (int)t.position.y+ mapOffset);
		path = Pathfinding.FindPath (pa._s.grid, _from, _to, Pathfinding.DistanceType.Manhattan, false);

		for (int i = 0; i < path.Count; i++) {
			// Shifts the path cells back to world coordinates for MovePlayer.
			path[i].Set(path[i].x - mapOffset, path[i].y - mapOffset);
		}
		mp.targetIa = t.position;
		mp.pathIa = path;

	}
	bool searchEnnemy(){

		if (cantattackennemy > 0)
			return false;

		Transform nearest = null;
		float nearestT = 0;
		// Unlike iaIsToFarForHuman, other bots count as targets here.
		for (int i = 0; i < listPlayer.childCount; i++) {
			Transform player = listPlayer.GetChild(i);
			if(player.transform==transform || !player.gameObject.activeSelf)
				continue;
			float d = Vector2.Distance(player.position, transform.position);
			if((nearestT==0 || d < nearestT) && d<=distanceMaxEnnemy){
				nearest=player;
				nearestT=d;
			}
		}
		if (nearest == null)
			return false;
		// Returns true without re-pathing while the nearest player is unchanged.
		if (ennemytarget!=null && ennemytarget == nearest) {
			return true;
		}
		ennemytarget = nearest;
		setPathIa (nearest, true);
		return true;
	}

	/// <summary>
	/// Needs ennemytarget to be set. It casts 8 units toward that target and succeeds when the
	/// first collider hit is tagged playerCollider, which may belong to any player.
	/// </summary>
	public bool canHitEnnemy(){

		Vector2 dir = (Vector2)ennemytarget.position-(Vector2)transform.position;
		dir = dir.normalized;
		RaycastHit2D hit = Physics2D.Raycast (transform.position, dir,8);

		if (hit.collider != null && hit.collider.transform.tag =="playerCollider" ) {
			return true;
		}
		
		return false;
		
	}

	/// <summary>
	/// Debug lines stay visible for 8 seconds at z 5.
	/// </summary>
	public void drawPath(){
		for (int i = 0; i < mp.pathIa.Count-1; i++) {
					Debug.DrawLine(new Vector3(mp.pathIa[i].x,mp.pathIa[i].y,5),new Vector3(mp.pathIa[i+1].x,mp.pathIa[i+1].y,5),Color.blue,8,false);
		}
	}


}
