/*
 * Destroys projectiles tagged "eat" when they enter a wall's trigger; any other object passes
 * through.
 */
using UnityEngine;

public class Wall : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.transform.tag == "eat" && other.GetComponent<Eat> ().isProjectile == true)
			Destroy (other.gameObject);
	}

}
