/*
 * Moves and animates a networked player sprite in one of three ways, chosen each frame: the owning
 * client steers it with the on-screen joystick, the master client drives AI players along a
 * waypoint list, and other clients interpolate toward positions received over Photon.
 * OnPhotonSerializeView sends position, facing and animation rate from the owner; on receivers it
 * stores the previous and new positions with packet timestamps for Update to lerp between. The
 * facing direction turns the child "mesh" gradually, and joystick and mouse movement follow that
 * mesh's right axis rather than the raw input. The walk animation cycles back and forth through
 * skin sprites 0 to 4 and plays a step sound at each end.
 */
using System.Collections.Generic;
using UnityEngine;
using NesScripts.Controls.PathFind;
using CnControls;



public class MovePlayer : Photon.MonoBehaviour
{

	public AudioClip stepSound;
	public Sprite[] spriteList;
	/// <summary>
	/// Walk animation rate in frames per second; animatePersonnage swaps sprite every 1/frameAnim
	/// seconds. At 0 the threshold is infinite, so the animation stops.
	/// </summary>
	public float frameAnim;
	/// <summary>
	/// Animation rate last received from the owner; copied into frameAnim on remote copies.
	/// </summary>
	public float frameAnimInNetwork;
	public float frameAnimMax;
	public float speedMin;
	public float speedMax;
	public float speedRatio;
	/// <summary>
	/// Last non-zero facing direction, kept when input is zero so the mesh does not snap to angle
	/// 0.
	/// </summary>
	public Vector2 dir;
	public Vector2 dirInNetwork;
	public bool haveInput;
	private Quaternion correctPlayerHeadRot;




	public double currentTime;
	public double currentPacketTime;
	public double lastPacketTime;
	/// <summary>
	/// Gap between the two latest packet timestamps, used as the duration of each interpolation
	/// segment.
	/// </summary>
	public double timeToReachGoal;
	public Vector2 targetIa= Vector2.zero;
	public Vector2 realPosition = Vector2.zero;
	/// <summary>
	/// Displayed position when the latest packet arrived, the start of the current interpolation
	/// segment.
	/// </summary>
	public Vector2 positionAtLastPacket = Vector2.zero;




	private SpriteRenderer meshRenderer;
	public ScriptShare _sc;

	private float timeAnim;
	private int spriteIndex;
	private AudioSource source;
	private bool animUp=true;

	private PlayerAction pa;
	private Ia ia;
	public Transform m_mesh;
	
	private ContainSprites containSprites;
	/// <summary>
	/// Skin frames looked up by the skin name passed at instantiation; indices 0 to 4 are used.
	/// </summary>
	private Sprite[] spriteSkins;
	/// <summary>
	/// Waypoints consumed from the front; null means the AI has no target and moveIa returns at
	/// once.
	/// </summary>
	public List<NesScripts.Controls.PathFind.Point> pathIa;
	
	private void Awake(){
		source = GetComponent<AudioSource> ();
		pa = GetComponent<PlayerAction> ();
	}
	void Start ()
	{
		object[] instantiationData = this.photonView.instantiationData;
		containSprites = GameObject.Find("persistantGameObject").GetComponent<ContainSprites>();

		// instantiationData[1] must be the skin name string.
		spriteSkins = containSprites.spriteByName((string)instantiationData[1]);

		speedRatio = 1f;
		m_mesh = transform.Find ("mesh");
		_sc= GameObject.Find ("script").GetComponent<ScriptShare> ();
		meshRenderer = transform.Find("mesh").GetComponent<SpriteRenderer> ();
		meshRenderer.sprite = spriteSkins[0];
		this.frameAnim = 0f;
		// AI players never set frameAnim while moving, so they start at the maximum rate; human
		// players start at 0 and begin animating once input sets a rate.
		if (pa.isIa) {
			this.frameAnim = this.frameAnimMax;
			ia=this.GetComponent<Ia>();
		}
	}
	

	private void Update ()
	{
		if (!photonView.isMine)
		{
			// we're on a remote instance of this player (over the network) - Update is used for movement each frame so it dilters each Update frame
			this.timeToReachGoal = this.currentPacketTime - this.lastPacketTime;
			this.currentTime += Time.deltaTime;

			// Example: packets stamped 10.0 and 10.1 give 0.1 s; 0.05 s later t is 0.5, halfway.
			// Vector2.Lerp clamps t at 1, so a late packet leaves the player at realPosition.
			transform.position = Vector2.Lerp(this.positionAtLastPacket, this.realPosition, (float) (this.currentTime / this.timeToReachGoal));

			this.frameAnim=this.frameAnimInNetwork;

			this.moveHead();
			if(pa.isVisibleToScreen){
				this.animatePersonnage();
			}
			
		}
		else if (this.haveInput && photonView.isMine &&!pa.isIa)
		{
			this.moveJoystick();
			this.moveHead();
			this.animatePersonnage();
		}
		else if (pa.isIa && PhotonNetwork.isMasterClient){
			this.moveIa();
		}
	}
	private void moveIa(){
		Vector2 targetIaLocal;
		if(this.pathIa != null){
			// Heads for the first waypoint, or for targetIa once the list is empty.
			targetIaLocal = new Vector2 (pathIa.Count>0?this.pathIa [0].x:this.targetIa.x, pathIa.Count>0?this.pathIa [0].y:this.targetIa.y);
		}else{
			return;
		}
		
		Vector2 direction;
		direction =targetIaLocal - (Vector2)transform.position;
		direction = direction.normalized;
		
		if(direction !=Vector2.zero){
			dir=direction;
		}

		// Within 8 units of an enemy, the food target is dropped and the AI faces the enemy,
		// shooting when Ia allows a hit.
		if(ia.ennemytarget!=null && Vector2.Distance (transform.position, ia.ennemytarget.position) <8f ){
			ia.eatTarget=null;
			dir=(ia.ennemytarget.position-transform.position).normalized;
			pa.dir = dir;

			if(ia.canHitEnnemy()){
				pa.shoot();
				ia.useItem(true);
			}
		}
		
		
		pa.dir = dir;
		// Keeps moving unless an enemy is within 2 units. MoveTowards does not overshoot and lands
		// exactly on the target, so the equality checks below can succeed.
		if(!ia.ennemytarget ||  (ia.ennemytarget && Vector2.Distance (transform.position, ia.ennemytarget.position) >2f) ){
			transform.position = Vector2.MoveTowards (transform.position, targetIaLocal, Time.deltaTime*this.speedMax*this.speedRatio);
			}

		var angle = Mathf.Atan2 (dir.y, dir.x)*Mathf.Rad2Deg;
		m_mesh.transform.rotation = Quaternion.Slerp (m_mesh.transform.rotation, Quaternion.AngleAxis(angle,Vector3.forward), Time.deltaTime * 4.5f);

		
		if(pa.isVisibleToScreen){
			this.animatePersonnage();
		}
		// Reaching a waypoint drops it. Reaching the last target clears the path, so moveIa idles
		// until Ia sets a new one.
		if(pathIa!=null &&targetIaLocal ==(Vector2)transform.position && pathIa.Count>0 ){
			pathIa.RemoveAt(0);
		}else if(targetIaLocal ==(Vector2)transform.position){
			ia.eatTarget=null;
			this.targetIa = Vector2.zero;
			pathIa=null;
		}
	}

	private void moveHead(){
		if (!photonView.isMine){
			this.dir = this.dirInNetwork;
		}

		var angle = Mathf.Atan2 (dir.y, dir.x)*Mathf.Rad2Deg;
		// Slerp factor deltaTime*4.5 covers a fraction of the remaining angle each frame, so turns
		// ease out.
		m_mesh.transform.rotation = Quaternion.Slerp (m_mesh.transform.rotation, Quaternion.AngleAxis(angle,Vector3.forward), Time.deltaTime * 4.5f);
	}
	
	
	
	
	private void animatePersonnage(){
		   if (timeAnim >= 1f/ frameAnim)
         {
			// At index 4 going up or index 0 going down, the step sound plays and the direction
			// reverses, giving 0,1,2,3,4,3,2,1,0,...
			if((spriteIndex==4 && animUp) || (spriteIndex==0 && !animUp)){
					source.PlayOneShot(stepSound,0.6f);
					animUp=!animUp;
	         }
             meshRenderer.sprite = spriteSkins[spriteIndex];
			if(animUp){
				spriteIndex++;
			}else{
				spriteIndex--;
			}
             timeAnim = 0f;
         }
         timeAnim+=Time.deltaTime;
	}
	
	private void moveMouse(){
		Vector2 direction = new Vector2(0,0);
		Vector3 targetMouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		float dist = Vector2.Distance(targetMouse, transform.position);
		
		// Inside 3 units, speed and animation rate scale with distance: at 1.5 units both are
		// halved.
		float speed = dist<3?this.speedMax/ (3/ dist):this.speedMax;
		frameAnim=dist<3?this.frameAnimMax/ (3/ dist):this.frameAnimMax;
		
		direction =(Vector2)( targetMouse - transform.position).normalized;
		
		if(direction !=Vector2.zero){
			dir=direction;
		}
		// Lerp from p toward p + mesh.right (unit length) with t moves t units along the facing.
		transform.position = Vector2.Lerp (transform.position, transform.position+m_mesh.right, Time.deltaTime*speed*this.speedRatio);
	}
	
	private void moveJoystick(){
		Vector2 direction = new Vector2(0,0);
		Vector2 directionJostick = new Vector2 (CnInputManager.GetAxis("Horizontal"),CnInputManager.GetAxis("Vertical"));
		float dist = Vector2.Distance(Vector2.zero, directionJostick);
		
		
		// Stick magnitude below 1 scales speed and animation rate: 0.5 gives half. At magnitude 0,
		// 1/0 is infinity, so both become 0 and the player stops.
		float speed= dist<1?this.speedMax/ (1/ dist):this.speedMax;
		frameAnim=dist<1?this.frameAnimMax/ (1/ dist):this.frameAnimMax;
		direction =directionJostick.normalized;
		if(direction !=Vector2.zero){
			dir=direction;
		}
		// Motion follows the mesh's current facing, which lags the stick while moveHead turns it.
		transform.position = Vector2.Lerp(transform.position,  (Vector2)transform.position+(Vector2)m_mesh.right, Time.deltaTime*speed*this.speedRatio);

	}
	private void shootEatAction(){
		if (Input.GetKeyDown ("space") || Input.GetMouseButtonDown(0))
		{
		pa.dir = (Vector2)m_mesh.right;
			
			pa.shoot();
		}
		else if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			// Keys 1 to 3 use item slots 0 to 2.
			_sc.buttonItem(pa.item[0],1,transform);
		}else if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			_sc.buttonItem(pa.item[1],2,transform);
		}else if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			_sc.buttonItem(pa.item[2],3,transform);
		}
		
	}
	private void moveKey(){
		Vector2 direction = new Vector2(0,0);
		
		// Only one key counts per frame, in the order z, d, q, s, so there are no diagonals.
		if (Input.GetKey ("z"))
		{
			direction= new Vector2(0,1);
		}
		else if (Input.GetKey ("d"))
		{
			direction= new Vector2(1,0);
		}
		else if (Input.GetKey ("q"))
		{
			direction=new Vector2(-1,0);
		}
		else if (Input.GetKey ("s"))
		{			
			direction= new Vector2(0,-1);
		}
		if(direction !=Vector2.zero){
			dir=direction;
		}
		transform.Translate (direction * Time.deltaTime * this.speedMax*2f);
	}
	
	public static Vector2 RadianToVector2(float radian){
		return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
	}
	
	public static Vector2 DegreeToVector2(float degree){
		return RadianToVector2(degree * Mathf.Deg2Rad);
	}
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Write and read order must match: position, direction, animation rate.
		if (stream.isWriting)
		{
			// We own this player: send the others our data
			stream.SendNext((Vector2) transform.position);
			stream.SendNext(dir);
			stream.SendNext(frameAnim);

		}
		else
		{
			// Network player, receive data
			this.currentTime = 0.0;
			
			// Starting the new segment from the displayed position continues smoothly from
			// wherever the previous lerp stopped.
			this.positionAtLastPacket = transform.position;
			this.realPosition = (Vector2)stream.ReceiveNext();
			
			// Shifting the timestamps gives Update the spacing of the two most recent packets.
			this.lastPacketTime = this.currentPacketTime;
			this.currentPacketTime = info.timestamp;
			this.dirInNetwork =(Vector2)stream.ReceiveNext();
			this.frameAnimInNetwork =(float)stream.ReceiveNext();
		}
	} 
}
