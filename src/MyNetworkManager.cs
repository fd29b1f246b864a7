/*
 * Runs the Photon menu and lobby flow. It connects on start, retries on failure, joins a random
 * room filtered by match type, and creates one when none is found. Match type 1 loads "ffa"
 * directly. Types 0 and 2 show a waiting panel of five slots, filled by buffered RPCs sent by each
 * joining client. The master client starts "last man standing" when the room fills or, for type 0,
 * 7 seconds after the latest join. Cancel announces a leave by RPC; the leaver then leaves the
 * room and the other clients compact their slot lists.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MyNetworkManager : Photon.PunBehaviour {
	
	//Battle Royal, FFA, 1V1, FB 1V1, FB NV2, FB 2v2
	public byte[] matchTypeNbrPlayer ;
	[Tooltip("The Ui Panel to let the user enter name, connect and play")]
	public GameObject controlPanel;
	
	public Transform loadingPage;
	[Tooltip("The UI Label to inform the user that the connection is in progress")]

	private string _gameVersion = "1";
	public PhotonLogLevel Loglevel = PhotonLogLevel.Informational;
	public Text loading;
	public Text messageInternetFail;

	public Text messageJoiningRoom;
	public byte MaxPlayersPerRoom;
	
	/// <summary>
	/// Number of filled entries at the front of p_loading, changed only through the join and leave
	/// RPCs and resets.
	/// </summary>
	public int playerCount;
	/// <summary>
	/// 0 uses the battle waiting panel, 1 loads "ffa" at once, 2 uses the friends waiting panel.
	/// </summary>
	public int typeMatch;

	private RoomInfo[] rooms;
	private RoomInfo roomFriends;


	public GameObject panelBattleLobby;
	public PlayerInfo playerInfo;
	public ContainSprites containSprites;
	private Quest quest;
	public Transform facebookPanel;
	
	public string myFacebookId;
	public string myFacebookName;

	public PlayerBattleLoading[] p_loading;
	
	/// <summary>
	/// Set when the level load starts, so Escape can no longer Cancel.
	/// </summary>
	private bool sceneChange;

	void Awake()
	{
		quest = GameObject.Find ("persistantGameObject").GetComponent <Quest> ();
		playerInfo = GameObject.Find ("persistantGameObject").GetComponent<PlayerInfo> ();
		containSprites = GameObject.Find ("persistantGameObject").GetComponent<ContainSprites> ();
		
		PhotonNetwork.logLevel = Loglevel;
		// Makes PUN enter the lobby after connecting, which fires OnJoinedLobby and reveals the
		// menu.
		PhotonNetwork.autoJoinLobby = true;
	}
	
	
	
	
	// ###############################################
	// ################  Communication UI #############
	// ###############################################
	
	
	private void OnHideUnity (bool isGameShown)
	{
		Debug.Log ("OnHideUnity()");
	}

	public void facebookConnectUnity()
	{	
		
	}
	
	private void getFbFriends(){
	}
	

	public void joinFriendsRoom(){
		
	}
	public void createFriendsRoom(){
	}
	
	/// <summary>
	/// Keys listed here are exposed in the lobby so JoinRandomRoom can match on typeMatch.
	/// </summary>
	private string[] CreateRoomPropertiesForLobby(){
		string[] roomPropsInLobby = { "typeMatch"};
		return roomPropsInLobby;
	}
	
	/// <summary>
	/// The submit button shows only while at least one active row has its toggle on.
	/// </summary>
	public void activeUnactivePlayButton(){
		Transform panelPlayers = facebookPanel.Find("panelPlayer");
		int countPlayers = 0;
		foreach(Transform t in panelPlayers){
			if(t.gameObject.activeSelf)
			{
				if(t.Find("Toggle").GetComponent<Toggle>().isOn)
				{
					countPlayers ++;
				}
			}
		}
		
		if(countPlayers>0)
		{
			facebookPanel.Find("SubmitButton").gameObject.SetActive(true);
		}else{
			facebookPanel.Find("SubmitButton").gameObject.SetActive(false);
		}
	}
	
	public void exitFacebookpanel(){
		facebookPanel.GetComponent<GUIAnimFREE>().MoveOut(GUIAnimSystemFREE.eGUIMove.SelfAndChildren );
		controlPanel.GetComponent<GUIAnimFREE>().MoveIn(GUIAnimSystemFREE.eGUIMove.SelfAndChildren );
	}
	


	void Start()
	{
		PhotonNetwork.UseRpcMonoBehaviourCache = true;
		// Other clients follow the master client's PhotonNetwork.LoadLevel.
		PhotonNetwork.automaticallySyncScene = true;
		loading.text = "Connect to lobby";
		PhotonNetwork.ConnectUsingSettings(_gameVersion );
	}
	
	void Update(){
		
		// Polled every frame; while offline this repeats the disconnect handler each frame, and
		// its deco flag keeps the panels from being animated out more than once.
		if(Application.internetReachability == NetworkReachability.NotReachable){
			OnDisconnectedFromPhoton();
		}
		
		// Before the scene change, Escape leaves the waiting room; otherwise it closes the friends
		// panel if open.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if(PhotonNetwork.room!=null && !sceneChange){
				Cancel();
			}else if(facebookPanel.gameObject.activeSelf){
				exitFacebookpanel();
			}
		}
	}
	
	private void OnApplicationQuit()
	{
		SA.Analytics.Google.Manager.Client.SendScreenHit ("Exit");
	}
	
	// ###############################################
	// ################  CONNEXION  ##################
	// ###############################################
	
	public void Connect(int typeM)
	{
		if(Application.internetReachability == NetworkReachability.NotReachable){
			return;
		}
		
		messageJoiningRoom.gameObject.SetActive(true);
		messageJoiningRoom.text = "Joining game...";

		// The random suffix (1000 to 99999) separates equal pseudos, e.g. "Bob-4821"; the leave
		// RPCs split on '-' to get the pseudo back.
		PhotonNetwork.playerName = PlayerPrefs.GetString ("PlayerName") + "-" + Random.Range (1000, 100000);
		typeMatch = typeM;
		controlPanel.GetComponent<GUIAnimFREE>().MoveOut(GUIAnimSystemFREE.eGUIMove.SelfAndChildren );
		// When not yet connected the panel still slides out, but no join is attempted.
		if (PhotonNetwork.connected)
		{
			ExitGames.Client.Photon.Hashtable expectedCustomroomProperties= new ExitGames.Client.Photon.Hashtable() { { "typeMatch", typeMatch } };
			
			PhotonNetwork.JoinRandomRoom(expectedCustomroomProperties, matchTypeNbrPlayer[typeMatch]);
			
		}
	}
	
	
	private void messagePing(){
		Cancel ();
	}
	
	private void destroyBullet(){
		foreach(Transform t in panelBattleLobby.transform){
			if (t.gameObject.name == "bullet"){
				Destroy(t.gameObject);
			}
		}
	}
	
	public void Cancel(){
		
		// Only types 0 and 2 have a waiting panel and a slot list to announce the leave to.
		if(typeMatch==2||typeMatch==0){
			messageJoiningRoom.gameObject.SetActive(true);
			messageJoiningRoom.text = "Back to menu...";
			Invoke ("destroyBullet",1f);
			if(typeMatch == 0){
				photonView.RPC("UpdatePlayerCount", PhotonTargets.AllBuffered, false ,PhotonNetwork.playerName, string.Empty);
			}else if (typeMatch == 2){
				photonView.RPC("UpdatePlayerCountFriends", PhotonTargets.AllBuffered, false,PhotonNetwork.playerName, string.Empty);
			}
		panelBattleLobby.GetComponent<GUIAnimFREE>().MoveOut(GUIAnimSystemFREE.eGUIMove.SelfAndChildren );
		}
		if (typeMatch == 2 || typeMatch == 0){
			// With only this client listed, the room is hidden and closed so nobody joins an
			// emptied room.
			if(playerCount==1){
				PhotonNetwork.room.visible = false;
				PhotonNetwork.room.open = false;
			}
		}
	}
	
	public void exitApp(){
		Application.Quit ();
	}
	
	// ###############################################
	// ################  Event photon  ###############
	// ###############################################
	
	public override void OnLeftRoom()
	{
	}
	
	public override void OnConnectedToPhoton()
	{
		Debug.Log("Ready to work on photon");
	}
	public override void OnReceivedRoomListUpdate()
	{
		Debug.Log("Room list update");
		rooms = PhotonNetwork.GetRoomList();
	}


	public override void OnJoinedLobby ()
	{
		messageJoiningRoom.gameObject.SetActive(false);
		playerCount = 0;
		// Reset so the next disconnect animates the panels out again.
		deco = false;
		
		
		loadingPage.GetComponent<GUIAnimFREE>().MoveOut(GUIAnimSystemFREE.eGUIMove.SelfAndChildren );
		controlPanel.GetComponent<GUIAnimFREE>().MoveIn(GUIAnimSystemFREE.eGUIMove.Self );
		messageInternetFail.gameObject.SetActive(false);

		
		controlPanel.SetActive (true);
		SA.Analytics.Google.Manager.Client.SendScreenHit ("Menu");
		Debug.Log("DemoAnimator/Launcher: OnJoinedLobby() was called by PUN");
		if (PhotonNetwork.insideLobby){
			Debug.Log("Inside a Lobby");
		}
	}
	
	public override void OnFailedToConnectToPhoton(DisconnectCause cause) 
	{
		// Retries every 2 seconds through tryReconnect until a connection succeeds.
		Invoke("tryReconnect",2f);
	}
	
	private void tryReconnect(){
		PhotonNetwork.ConnectUsingSettings(_gameVersion );
	}
	
	public override void OnConnectionFail (DisconnectCause   cause    ) 
	{
		messageInternetFail.gameObject.SetActive(true);
		
	}

	
	private bool deco ;
	public override void OnDisconnectedFromPhoton() 
	{
		messageInternetFail.gameObject.SetActive(true);
		Debug.Log("DemoAnimator/Launcher: fail connexion was called by PUN : ");
		
		if(!deco)
		{
			panelBattleLobby.GetComponent<GUIAnimFREE>().MoveOut(GUIAnimSystemFREE.eGUIMove.SelfAndChildren );
			controlPanel.GetComponent<GUIAnimFREE>().MoveOut(GUIAnimSystemFREE.eGUIMove.SelfAndChildren );
			deco = true;
		}
		tryReconnect ();
	}
	
	public override void OnPhotonRandomJoinFailed( object[] codeAndMsg  )
	{
		Debug.Log("DemoAnimator/Launcher:OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom(null, new RoomOptions() {maxPlayers = "+matchTypeNbrPlayer[typeMatch]+"}, null);");
		createRoomPersonalise();
	}
	
	public void createRoomPersonalise(){
		// The custom typeMatch property plus the lobby property list make this room findable by
		// later JoinRandomRoom calls for the same type.
		RoomOptions ro = new RoomOptions() {IsOpen = true, IsVisible = true,CustomRoomPropertiesForLobby=CreateRoomPropertiesForLobby(),CustomRoomProperties= new ExitGames.Client.Photon.Hashtable() { { "typeMatch", typeMatch } } ,MaxPlayers=matchTypeNbrPlayer[typeMatch]};
		PhotonNetwork.CreateRoom(null,ro, null);
	}
	
	public void OnPhotonCreateRoomFailed() 
	{
		print ("IMOSSIBLE DE CREER UNE ROOM");
	}
	
	public override void OnJoinedRoom() 
	{
		messageJoiningRoom.gameObject.SetActive(false);
		Debug.Log("DemoAnimator/Launcher: OnJoinedRoom() called by PUN. Now this client is in a room.");
		loadingLevel ();
		
	}
	
	private void loadingLevel(){
		// Clears the previous room's slots before the join RPCs refill them.
		p_loading = null;
		playerCount=0;
		SA.Analytics.Google.Manager.Client.SendScreenHit ("Loading Level : "+matchTypeNbrPlayer[typeMatch] + " Players");

		if(typeMatch == 0){
			p_loading=new  PlayerBattleLoading[5];
			panelBattleLobby.SetActive (true);
			panelBattleLobby.GetComponent<GUIAnimFREE>().MoveIn(GUIAnimSystemFREE.eGUIMove.SelfAndChildren );
			// Buffered via the server, so every client, the sender included, gets joins in the
			// same order, and later joiners replay earlier ones, keeping slot order identical
			// everywhere.
			photonView.RPC("UpdatePlayerCount", PhotonTargets.AllBufferedViaServer, true,playerInfo.pseudo, playerInfo.skinChoose );
		}else if(typeMatch == 1){
			StartCoroutine("changeLevel", "ffa");
		}else if(typeMatch == 2){
			p_loading=new  PlayerBattleLoading[5];
			panelBattleLobby.SetActive (true);
			panelBattleLobby.GetComponent<GUIAnimFREE>().MoveIn(GUIAnimSystemFREE.eGUIMove.SelfAndChildren );
			
			photonView.RPC("UpdatePlayerCountFriends", PhotonTargets.AllBufferedViaServer, true,playerInfo.pseudo, playerInfo.skinChoose );
		}
		
	}
	
	
	
	
	//###########   Fonctions générales
	//#################################
	
	IEnumerator changeLevel(string levelName){
		
		// BeginFade returns the fade duration; the load waits three times that.
		float fadeTime = GameObject.Find("Main Camera").GetComponent<Fading>().BeginFade(1);
		
		yield return new WaitForSeconds(fadeTime*3f);
		
		// Only the master loads shared levels and scene sync moves the others; in "ffa" each
		// client loads for itself.
		if(PhotonNetwork.isMasterClient || levelName=="ffa"){
			PhotonNetwork.LoadLevel(levelName);
		}
		
	}
	
	private void tryLaunch()
	{
		// Launches with any listed player once the 7-second timer from the latest join expires.
		if(playerCount>=1 &&PhotonNetwork.isMasterClient){
			PhotonNetwork.room.open = false;
			
			photonView.RPC("loadingLevelEffect", PhotonTargets.AllViaServer,"last man standing");
		}
	}
	
	[PunRPC]
	private void loadingLevelEffect(string levelName)
	{
		sceneChange = true;
		// The exit button is disabled so nobody leaves during the load.
		panelBattleLobby.transform.Find("exit").GetComponent <Button>().interactable = false;
		StartCoroutine("changeLevel", levelName);
	}




	
	/// <summary>
	/// One waiting-panel slot: display name and skin name.
	/// </summary>
	public class PlayerBattleLoading{
		public string playerName;
		public string skinsName;
		
		public PlayerBattleLoading(string _playerName, string _skinsName){
			playerName =_playerName;
			skinsName=_skinsName;
			
		}
	}
	
	/// <summary>
	/// Filled slots write to row c, empty ones (null or blank name) show "waiting" at row i. With
	/// entries packed at the front, as the RPCs keep them, both counters point at the same row.
	/// </summary>
	public void majPLoading(){
		int i=0;
		int c=0;
		foreach(PlayerBattleLoading p in this.p_loading){
			
			if(p != null && p.playerName != string.Empty){
				panelBattleLobby.transform.Find("panelPlayer").GetChild(c).Find("imagePlayer").gameObject.SetActive(true);
				panelBattleLobby.transform.Find("panelPlayer").GetChild(c).Find("playerName").gameObject.SetActive(true);
				panelBattleLobby.transform.Find("panelPlayer").GetChild(c).Find("waiting").gameObject.SetActive(false);
				panelBattleLobby.transform.Find("panelPlayer").GetChild(c).Find("imagePlayer").GetComponent <Image>().sprite =containSprites.spriteByName(p.skinsName)[0];
				panelBattleLobby.transform.Find("panelPlayer").GetChild(c).Find("playerName").GetComponent <Text>().text =p.playerName;
				c++;
			}else{
				panelBattleLobby.transform.Find("panelPlayer").GetChild(i).Find("imagePlayer").gameObject.SetActive(false);
				panelBattleLobby.transform.Find("panelPlayer").GetChild(i).Find("playerName").gameObject.SetActive(false);
				panelBattleLobby.transform.Find("panelPlayer").GetChild(i).Find("waiting").gameObject.SetActive(true);
			}
			i++;
		}
	}
	
	
	[PunRPC]
	private void UpdatePlayerCount (bool addPlayer, string displayName,string skinsName)
	{
		if (addPlayer) {
			// Slot index is the count of players listed before this join (joins received less
			// leaves). p_loading holds 5 slots, so a sixth join would go out of range.
			p_loading[playerCount]=new  PlayerBattleLoading(displayName, skinsName);
			majPLoading();
			playerCount++;
			
			if(PhotonNetwork.isMasterClient){
				// CancelInvoke stops every pending Invoke on this component, so each join restarts
				// the 7-second launch timer. Joins at 0 s and 5 s launch at 12 s.
				base.CancelInvoke();
				Invoke("tryLaunch", 7f);
			}
			
			// A full room launches at once without waiting for the timer.
			if(playerCount>= matchTypeNbrPlayer[typeMatch] && PhotonNetwork.isMasterClient)
			{
				photonView.RPC("loadingLevelEffect", PhotonTargets.AllViaServer,"last man standing");
				PhotonNetwork.room.open = false;
			}
			
		} else if(!addPlayer) {
			// The leaver's own client leaves the room; other clients remove the leaver's entry, found
			// by its pseudo (the name before '-'), and move the entries below it up.
			if(displayName == PhotonNetwork.playerName)
			{
				PhotonNetwork.LeaveRoom();
				p_loading=null;
				
			}else{
				int i=System.Array.FindIndex(p_loading, p => p != null && p.playerName == displayName.Split('-')[0]);
				// Example: 4 players, leaver at index 1; entries 2 and 3 move to 1 and 2, the
				// count becomes 3, and slot 3 is blanked.
				System.Array.Copy(p_loading, i+1, p_loading, i, playerCount-i-1);
				playerCount--;
				p_loading[playerCount] = new PlayerBattleLoading(string.Empty, string.Empty);
				majPLoading();
			}
		}
		
	}
	
	[PunRPC]
	private void UpdatePlayerCountFriends (bool addPlayer, string displayName,string skinsName)
	{
		if (addPlayer) {
			// Same slot handling as UpdatePlayerCount, but without the launch timer: the match
			// starts only when the room's maxPlayers is reached.
			p_loading[playerCount]=new  PlayerBattleLoading(displayName, skinsName);
			majPLoading();
			playerCount++;
			if(playerCount>=PhotonNetwork.room.maxPlayers && PhotonNetwork.isMasterClient)
			{
				photonView.RPC("loadingLevelEffect", PhotonTargets.AllViaServer,"last man standing");
				PhotonNetwork.room.open = false;
			}
		} else if(!addPlayer) {
			if(displayName == PhotonNetwork.playerName)
			{
				PhotonNetwork.LeaveRoom();
				p_loading=null;
				
			}else{
				int i=System.Array.FindIndex(p_loading, p => p != null && p.playerName == displayName.Split('-')[0]);
				System.Array.Copy(p_loading, i+1, p_loading, i, playerCount-i-1);
				playerCount--;
				p_loading[playerCount] = new PlayerBattleLoading(string.Empty, string.Empty);
				majPLoading();
			}
			
		}
		
	}
	
	
}
