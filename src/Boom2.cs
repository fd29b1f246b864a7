using UnityEngine;

public class Boom2 : Photon.MonoBehaviour {

	
	// Use this for initialization
	void Start () {

		// Explosion effect removes itself locally after 0.6 seconds.
		Destroy(gameObject,0.6f);
	}
}
