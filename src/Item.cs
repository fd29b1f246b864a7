/*
 * A networked pickup whose type arrives in instantiation data and which is parented under
 * spawnEat. When the local player's collider touches it, a shield is applied at once. Other types
 * go into the first empty inventory slot, and that slot's on-screen button is wired to use the
 * item. In both cases the spawner's item count is decreased and a destroy is requested from all
 * clients. While on screen, it pulses between scale 1 and 1.3 and spins.
 */
using UnityEngine;

public class Item : Photon.MonoBehaviour {
	public bool isVisibleToScreen;
	public string namee;
	bool growUp;
	/// <summary>
	/// Also indexes iconeItem and dropItem as typeItem - 1, so type 1 uses element 0.
	/// </summary>
	public int typeItem;		// 1-potion
	// 2-flamethrower
	// 3-shield
	// 4-bomb
	public Sprite[] iconeItem;
	public Sprite[] dropItem;
	
	private ScriptShare _sc;

	// Use this for initialization
	void Start () {
		growUp = true; 
		
		_sc = GameObject.Find ("script").GetComponent<ScriptShare> ();
		
		object[] id = photonView.instantiationData;
		transform.parent = GameObject.Find("spawnEat").transform;
		
		// The first instantiation value must be an int type; dropItem is then indexed with
		// typeItem - 1.
		typeItem = (int)id [0];


		if (typeItem == 1)
						namee = "Potion";
				
		if (typeItem == 2)
						namee = "Flamethrower";
		if (typeItem == 3)
						namee = "Shield";
		if (typeItem == 4)
						namee = "BOMB !";

		transform.GetComponent<SpriteRenderer> ().sprite = dropItem [typeItem - 1];

	}

	

	void OnTriggerEnter2D(Collider2D other)
	{
		// Only a collider owned by this client goes on to a pickup, so each touch is handled by
		// the client controlling that player.
		if(other.transform.tag=="playerCollider" && !isVisibleToScreen)
		if(!other.transform.parent.GetComponent<PhotonView>().isMine)
			return;
		bool pickItem = false;
		if (other.transform.tag == "playerCollider" && other.transform.parent.GetComponent<PhotonView> ().isMine) 
		{
			Transform b = null;
			PlayerAction pa = other.transform.parent.GetComponent<PlayerAction>();
			// A shield takes no slot, and the pickup is consumed even when shields are already at
			// max.
			if(typeItem==3)
			{
				if(pa.nbrShield<pa.nbrShieldMax)
				{
					if(!pa.isIa)
					_sc.quest.questUpdate(5, false, 0);

					pa.photonView.RPC("shareShield",PhotonTargets.All);
				}
				GameObject.Find("spawnEat").GetComponent<SpawnEat>().photonView.RPC("decreaseNbrItem",PhotonTargets.All);
				
				photonView.RPC("destroyIt", PhotonTargets.All);
				return;
			}
			for(int i=0; i<pa.item.Length; i++)

			{
		
				// The first empty slot wins; item {2,0,0} places the pickup at index 1, which is
				// button item2.
				if(pa.item[i]==0){
						pickItem = true;
						pa.soundItemPickUp();
						pa.item[i]=typeItem;
					if(!pa.isIa){
						b = GameObject.Find("itemAndroid").transform.Find("item"+(i+1)).transform.Find("Button");

						if(!pa.isIa && pa.isVisibleToScreen)
						other.transform.GetComponent<PlayerCollider>().hudTextInfo2("Pick Up : "+namee,false);

						b.GetComponent<UnityEngine.UI.Image>().sprite= iconeItem[typeItem-1];

						b.GetComponent<UnityEngine.UI.Image>().enabled = true;
						b.GetComponent<UnityEngine.UI.Image>().fillAmount=1;
					}
			
				// Copied to locals so the listener keeps this slot and type.
				int idItem = typeItem;
				int n= i+1;
				GameObject.Find("spawnEat").GetComponent<SpawnEat>().photonView.RPC("decreaseNbrItem",PhotonTargets.All);
				
				Transform player = other.transform.parent;
					if(!pa.isIa){
				// Removing the old listeners first leaves one action per button.
				b.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
				b.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(()=>{_sc.buttonItem(idItem, n, player);});
			
					}
					photonView.RPC("destroyIt", PhotonTargets.All);
					// Hidden locally at once, so it cannot be picked up again while the network
					// destroy is pending.
					gameObject.SetActive(false);
				
					break;
				}
			}
			// When no slot was free, the item stays in the world.
			if(!pickItem && !pa.isIa && pa.isVisibleToScreen)
				
				other.transform.GetComponent<PlayerCollider>().hudTextInfo2("Inventory is FULL !",true);



		}
	}

	[PunRPC]
	public void destroyIt()
	{
		// Every client receives the RPC, but only the master client calls Destroy.
		if(PhotonNetwork.isMasterClient)
		PhotonNetwork.Destroy(this.gameObject);
	}	

	// Update is called once per frame
	void Update () {
		if (!isVisibleToScreen)
			return;
		// Scale changes by 1 unit per second, so one pulse from 1 to 1.3 and back lasts about 0.6
		// s.
		if (growUp) {
			transform.localScale+=new Vector3(Time.deltaTime*1,Time.deltaTime*1,Time.deltaTime*1);
					Vector3 a = transform.localScale;
				
					if(a.x>=1.3f)
					growUp=false;
			}
		else
			{
					transform.localScale-=new Vector3(Time.deltaTime*1,Time.deltaTime*1,Time.deltaTime*1);
					if(this.transform.localScale.x<=1)
					growUp=true;
			}
		
		transform.Rotate(new Vector3(0,0,150* Time.deltaTime));

	}
	void OnBecameVisible() {
		
		   isVisibleToScreen = true; // other code can get this value to check is the object visible
	}
	
		void OnBecameInvisible() {
		
		   isVisibleToScreen = false;

	}


}
