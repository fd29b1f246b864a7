/*
 * Tracks when the bottle's sprite enters or leaves the view, toggling the flame and the flag Eat
 * checks before spinning. When the sprite reappears, the orbit slots are snapped into place.
 */
using UnityEngine;

public class EatPerf : Photon.MonoBehaviour {
	
	Eat e;

	void Start () 
	{
		e=transform.parent.GetComponent<Eat>();
		if(!GetComponent<SpriteRenderer>().isVisible)
			OnBecameInvisible();
	}

	void OnBecameVisible()
	{
		if(e!=null && (e.isOrbit || e.isProjectile))
		{
			e.flameBottle.gameObject.SetActive(true);
		}
		e.majEatFast ();
		e.isVisibleToScreen=true;
	}
	
	void OnBecameInvisible()
	{
		e.flameBottle.gameObject.SetActive(false);
		e.isVisibleToScreen=false;
	}
}
