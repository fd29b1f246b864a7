using UnityEngine;

public class Boom : Photon.MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		// Explosion effect removes itself locally after 1.5 seconds.
		Destroy(gameObject,1.5f);
	}
}
