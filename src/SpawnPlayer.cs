/*
 * Spawns and respawns players and AI bots over the Photon network. Start spawns the local player
 * with three lives. In game type 0 it then fills the free room slots with bots once; in type 1 it
 * rebalances the bots every six seconds. Only the master client creates or removes bots. Each
 * spawn picks a random spot with no collider, then either instantiates a new networked object or
 * tells every client to move and reactivate an existing one. A buffered start RPC is counted on
 * each client, and once the count reaches the room's player count a three-second countdown runs
 * with input locked.
 */
using UnityEngine;
using System.Collections;
using Lexic;

public class SpawnPlayer : Photon.MonoBehaviour {

	public float mapSize; 
	public Transform playerTransform;
	private ScriptShare _s;
	/// <summary>
	/// Counts the startGameNetwork calls received on this client, for comparison with the room's
	/// player count.
	/// </summary>
	private int nbrPlayer;
	/// <summary>
	/// The local player saved by respawn for the start countdown; it is set only when startGame is
	/// true in game type 0.
	/// </summary>
	private Transform copyPlayer;
	public GameObject maleName;
	public GameObject femaleName;
	private UnityEngine.UI.Text txt;
	private Lexic.NameGenerator namegen;


	void	Start () {
		_s = GameObject.Find ("script").GetComponent<ScriptShare>();
		respawn (3, true, true);
		if (_s.typeGame == 1)
			InvokeRepeating ("checkIaArenaMode", 0, 6);
		if (_s.typeGame == 0)
			checkIaBattleMode ();
	}


	public void	checkIaBattleMode()
	{
		if (PhotonNetwork.isMasterClient == false)
			return;
		
		// One bot per empty slot: with maxPlayers 10 and 3 players present, 7 bots are created.
		int nbrNeeded = PhotonNetwork.room.maxPlayers - PhotonNetwork.room.playerCount;
		for (int i = 0; i < nbrNeeded; i++) {
			createOneIa ();
		}
	}

	public void	checkIaArenaMode()
	{
		if (PhotonNetwork.isMasterClient == false)
			return;

		// ia Arena mode must be equal in all room to balance game ( 10 player )
		int playerAdded = ((PhotonNetwork.room.maxPlayers - PhotonNetwork.room.playerCount) - 10);
		Transform parentSpawnPlayerObject = GameObject.Find ("spawnPlayer").transform;
		int nbrIa = 0;
		foreach (Transform player in parentSpawnPlayerObject) {
			if (player.GetComponent<PlayerAction> ().isIa == true)
				nbrIa++;
		}
		// A positive result means too few bots and a negative one too many. Example: maxPlayers 20
		// and playerCount 4 give playerAdded 6; with 8 bots, whatToDo is -2 and two bots are
		// destroyed.
		int whatToDo = playerAdded - nbrIa;
		if (whatToDo > 0)
			for (int i = 0; i < whatToDo; i++)
				createOneIa ();
		else if (whatToDo < 0)
			for (int i = whatToDo; i < 0; i++)
				destroyOneIa ();
	}

	/// <summary>
	/// Removes the first child of spawnPlayer flagged as AI; if there is none, nothing happens.
	/// </summary>
	public void	destroyOneIa()
	{
		Transform parentSpawnPlayerObject = GameObject.Find ("spawnPlayer").transform;
		foreach (Transform iaPlayer in parentSpawnPlayerObject)
		{
			if (iaPlayer.GetComponent<PlayerAction> ().isIa == true) {
				PhotonNetwork.Destroy (iaPlayer.gameObject);
				return;
			}
		}
	}

	public void	createOneIa()
	{
		respawnIa (null);
	}

	/// <summary>
	/// A null name creates a new bot as a scene object. A name reactivates that existing bot under
	/// spawnPlayer instead.
	/// </summary>
	public void	respawnIa(string iaName = null)
	{
		if (PhotonNetwork.isMasterClient == false)
			return;
		
		object[] statsPlayer = new object[4];
		float mapSizeMax = mapSize / 2;

		if (iaName == null) {
			if (Random.Range (0, 2) == 1)
				namegen = femaleName.GetComponent<NameGenerator> ();
			else
				namegen = maleName.GetComponent<NameGenerator> ();
			string playerName = namegen.GetNextRandomName ().Trim();
			_s.photonView.RPC("majPlayer", PhotonTargets.AllViaServer, _s.nbrPlayer, false, true);
			_s.photonView.RPC("majPlayerInfoMenu", PhotonTargets.AllViaServer, playerName, 3, false, true);
			// Instantiation data order: name with a random numeric suffix from 10000 to 999999,
			// skin, lives, AI flag.
			statsPlayer [0] = playerName + " - " + Random.Range (10000, 1000000);
			statsPlayer [1] = GameObject.Find ("persistantGameObject").GetComponent<PlayerInfo> ().skinChoose;
			statsPlayer [2] = 3;
			statsPlayer [3] = true;
		}

		// find a empty to spawn player
		int max = 500;
		int nbr = 0;
		Vector2 newPosition = new Vector2 (Random.Range (-mapSizeMax, mapSizeMax), Random.Range (-mapSizeMax, mapSizeMax));
		while (Physics2D.OverlapBox (newPosition, new Vector2(1,1), 0) != null && nbr < max) {
			newPosition = new Vector2 (Random.Range (-mapSizeMax, mapSizeMax), Random.Range (-mapSizeMax, mapSizeMax));
			nbr++;
		}

		// spawn it
		if (iaName == null)
			PhotonNetwork.InstantiateSceneObject (playerTransform.name, newPosition, playerTransform.rotation, 0, statsPlayer);
		else {
			reactiveIa (iaName, newPosition);
		}
	}

	[PunRPC]
	public void	reactiveIa(string iaName, Vector2 position, bool rpcSend = false)
	{
		// The lookup runs before the rpcSend check, so the bot must exist under spawnPlayer on the
		// caller as well as on each receiver.
		GameObject ia = GameObject.Find ("spawnPlayer").transform.Find (iaName).gameObject;
		// A local call only rebroadcasts to all clients with rpcSend true. The reset itself runs
		// in that RPC on every client, this one included.
		if (rpcSend == false) {
			base.photonView.RPC ("reactiveIa", PhotonTargets.All, iaName, position, true);
			return;
		}
		print ("respawn ia rpc + " + ia + " name: " + iaName);
		ia.SetActive (true);
		ia.transform.position = position;
		// Both MovePlayer positions are reset to the new spot along with the transform.
		ia.GetComponent<MovePlayer> ().realPosition = ia.transform.position;
		ia.GetComponent<MovePlayer> ().positionAtLastPacket = ia.transform.position;
		ia.GetComponent<PlayerAction>().haveLanceflamme = false;
		ia.transform.Find ("mesh").Find ("lanceflamme").gameObject.SetActive (false);
		ia.GetComponent<PlayerAction> ().restartRespawn ();
	}

	/// <summary>
	/// Returns the first spawned player this client owns, or null.
	/// </summary>
	private Transform findMyPlayer(){
		Transform parentSpawnPlayerObject = GameObject.Find ("spawnPlayer").transform;
		foreach (Transform player in parentSpawnPlayerObject) {
			if (player.GetComponent<PhotonView> ().isMine == true)
				return player;
		}
		return null;
	}

	[PunRPC]
	public void	restartRespawn(int idPlayer, Vector2 position, int nbrLife)
	{
		// The player is found by PhotonView ID; a client without that view only logs.
		PhotonView respawnPlayer = PhotonView.Find (idPlayer);
		if (respawnPlayer != null) {
			respawnPlayer.transform.position = position;
			respawnPlayer.transform.rotation = Quaternion.identity;
			respawnPlayer.gameObject.SetActive (true);
			respawnPlayer.GetComponent<MovePlayer> ().realPosition = respawnPlayer.transform.position;
			respawnPlayer.GetComponent<MovePlayer> ().positionAtLastPacket = respawnPlayer.transform.position;
			respawnPlayer.GetComponent<PlayerAction> ().nbrLife = nbrLife;
			respawnPlayer.GetComponent<PlayerAction> ().haveLanceflamme = false;
			respawnPlayer.transform.Find ("mesh").Find ("lanceflamme").gameObject.SetActive (false);
			respawnPlayer.GetComponent<PlayerAction> ().restartRespawn ();
		} else
			print ("PLAYER RESPAWN IS NULL");
	}

	/// <summary>
	/// With createPlayer false, the existing owned player is found and moved through the
	/// restartRespawn RPC, so that object must already exist.
	/// </summary>
	public void	respawn(int nbrLife = 3, bool startGame = false, bool createPlayer = false)
	{
		float mapSizeMax = mapSize / 2;
		object[] statsPlayer = new object[4];

		statsPlayer [0] = PhotonNetwork.playerName;
		statsPlayer [1] = GameObject.Find ("persistantGameObject").GetComponent<PlayerInfo> ().skinChoose;
		statsPlayer [2] = nbrLife;
		// false marks a human player; respawnIa passes true.
		statsPlayer [3] = false;
		int max = 500;
		int nbr = 0;
		// The part before the first '-' is the display name: "Bob - 12345" gives "Bob ".
		string[] subpseudo = PhotonNetwork.playerName.Split ('-');
		Vector2 newPosition = new Vector2 (Random.Range (-mapSizeMax, mapSizeMax), Random.Range (-mapSizeMax, mapSizeMax));
		while (Physics2D.OverlapBox (newPosition, new Vector2(1,1), 0) != null && nbr < max) {
			newPosition = new Vector2 (Random.Range (-mapSizeMax, mapSizeMax), Random.Range (-mapSizeMax, mapSizeMax));
			nbr++;
		}

		// spawn it
		Transform player = null;
		if (createPlayer) {
			_s.photonView.RPC("majPlayer", PhotonTargets.AllViaServer, _s.nbrPlayer + 1, false, true);
			_s.photonView.RPC("majPlayerInfoMenu", PhotonTargets.AllViaServer, subpseudo[0], nbrLife, false, true);
			player = PhotonNetwork.Instantiate (playerTransform.name, newPosition, playerTransform.transform.rotation, 0, statsPlayer).transform;
		}
		else {
			player = findMyPlayer ();
			base.photonView.RPC ("restartRespawn", PhotonTargets.AllViaServer, player.GetComponent<PlayerAction>().photonView.viewID, newPosition, nbrLife);
		}
		// Only the owning client wires up input, camera, UI references and the Android controls;
		// the shoot button starts non-interactable.
		if (player.GetComponent<PhotonView> ().isMine) {
			player.GetComponent<MovePlayer> ().haveInput = true;
			player.transform.Find ("mesh").Find ("triangle").gameObject.SetActive (true);
			player.GetComponent<PlayerAction> ().isOwner = true;
			Camera.main.GetComponent<UnityStandardAssets._2D.Camera2DFollow> ().target = player.transform;
			Camera.main.GetComponent<UnityStandardAssets._2D.Camera2DFollow> ().enabled = true;
			_s.playerTr = player.transform;
			GameObject.Find ("script").GetComponent<UiPlayer> ().player = player.transform;
			player.GetComponent<PlayerAction> ().buttonShoot = GameObject.Find ("Canvas").transform.Find ("Button Shoot back android").transform.Find ("Button Shoot").GetComponent<UnityEngine.UI.Button> ();
			GameObject.Find ("Canvas").transform.Find ("itemNav").gameObject.SetActive (false);
			GameObject.Find ("Canvas").transform.Find ("itemAndroid").gameObject.SetActive (true);
			GameObject.Find ("itemAndroid").transform.Find ("item1").transform.Find ("Button").GetComponent<UnityEngine.UI.Image> ().enabled = false;
			GameObject.Find ("itemAndroid").transform.Find ("item2").transform.Find ("Button").GetComponent<UnityEngine.UI.Image> ().enabled = false;
			GameObject.Find ("itemAndroid").transform.Find ("item3").transform.Find ("Button").GetComponent<UnityEngine.UI.Image> ().enabled = false;
			GameObject.Find ("Canvas").transform.Find ("Joystick").gameObject.SetActive (true);
			GameObject.Find ("Canvas").transform.Find ("Button Shoot back android").gameObject.SetActive (true);
			player.GetComponent<PlayerAction> ().buttonShoot.interactable = false;
			if (startGame && _s.typeGame == 0) {
				copyPlayer = player;
				// Buffered so that clients joining later also receive and count each sender's
				// call.
				base.photonView.RPC ("startGameNetwork", PhotonTargets.AllBufferedViaServer);
			}
		}
	}


	public void	respawninTime(float timeRestart, int nbrLife)
	{
		StartCoroutine (RestartIn (timeRestart, nbrLife));
	}

	/// <summary>
	/// Shows the death panel and counts down in one-second steps, then respawns the existing
	/// player. A fractional time rounds up: 2.5 waits three seconds, showing 2.5, 1.5, 0.5, then
	/// -0.5.
	/// </summary>
	IEnumerator RestartIn(float timeRestart, int nbrLife)
	{
		GameObject.Find ("Canvas").transform.Find ("itemAndroid").gameObject.SetActive (false);
		GameObject.Find ("Canvas").transform.Find ("Button Shoot back android").gameObject.SetActive (false);
		Transform dieCanvas = GameObject.Find ("Canvas").transform.Find ("dead");
		dieCanvas.gameObject.SetActive (true);
		float t = 0;
		dieCanvas.Find ("startinTime").GetComponent<UnityEngine.UI.Text> ().text = "" + timeRestart;
		while (t < timeRestart) {
			yield return new WaitForSeconds (1f);
			t++;
			dieCanvas.Find ("startinTime").GetComponent<UnityEngine.UI.Text> ().text = "" + (timeRestart - t);
		}
		dieCanvas.gameObject.SetActive (false);
		respawn (nbrLife);
	}

	IEnumerator StartGame(float startTime)
	{
		// Input stays off during the countdown and is restored after it, together with the
		// triangle marker.
		copyPlayer.GetComponent<MovePlayer> ().haveInput = false;

		Transform startCanvas = GameObject.Find ("Canvas").transform.Find ("start");
		startCanvas.gameObject.SetActive (true);
		startCanvas.Find ("tipsNav").gameObject.SetActive (false);
		float t = 0;
		startCanvas.Find ("startinTime").GetComponent<UnityEngine.UI.Text> ().text = "" + startTime;
		while (t < startTime) {
			yield return new WaitForSeconds (1f);
			t++;
			startCanvas.Find ("startinTime").GetComponent<UnityEngine.UI.Text> ().text = "" + (startTime - t);
		}
		startCanvas.gameObject.SetActive (false);
		copyPlayer.transform.Find ("mesh").Find ("triangle").gameObject.SetActive (true);
		copyPlayer.GetComponent<MovePlayer> ().haveInput = true;
	}

	[PunRPC]
	public void	startGameNetwork()
	{
		nbrPlayer++;
		// With 4 players in the room, the fourth call received starts the countdown, and so does
		// any later call.
		if (nbrPlayer >= PhotonNetwork.room.playerCount)
			StartCoroutine(StartGame (3));
	}
}
