/*
 * Enables the object's 2D collider only while its sprite is visible, using the polygon collider if
 * present and the circle collider otherwise.
 */
using UnityEngine;

public class PerformanceObject : MonoBehaviour {

	public int colliderType;
	// Use this for initialization
	void Start () {
		if(GetComponent<PolygonCollider2D>()){
			colliderType = 1;
		}else{
			colliderType=2;
		}
		// An object that starts off screen gets no invisibility event, so it is disabled here.
		if(!GetComponent<SpriteRenderer> ().isVisible){
			OnBecameInvisible();
		}
	}
	
	void OnBecameVisible () {
		if(colliderType ==1){
			GetComponent<PolygonCollider2D>().enabled=true;
		}else if(colliderType ==2){
			GetComponent<CircleCollider2D>().enabled=true;
		}
	}
	
	void OnBecameInvisible (){
		if(colliderType ==1){
			GetComponent<PolygonCollider2D>().enabled=false;
		}else if(colliderType ==2){
			GetComponent<CircleCollider2D>().enabled=false;
		}
	}
}
