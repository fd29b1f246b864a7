/*
 * Scatters nbr randomly rotated walls under this object at integer positions from -40 to 39,
 * retrying any spot that ScriptShare reports is inside a collider.
 */
using UnityEngine;

public class SpawnWall : MonoBehaviour {

	public Transform wallSpawnTransform;
	public int nbr;
	 private ScriptShare _s;


	void	Start () {
		_s = GameObject.Find ("script").GetComponent<ScriptShare>();
		doSpawn ();
	}

	void	doSpawn()
	{
		for (int i = 0; i < nbr; i++) {
			Vector2 newPosGenerated = new Vector2 (

				Random.Range (-40, 40), 
				Random.Range (-40, 40));

			if (_s.isInCollider (newPosGenerated) == true) {
				// Decrementing i retries the same slot, so exactly nbr walls are placed.
				i--;
				continue ;
			}			
			Quaternion newRot = Quaternion.Euler(

				0, 
				0, 
				Random.Range (0, 360));

			Transform instantiateWall = Instantiate (wallSpawnTransform, newPosGenerated, newRot) as Transform;
			instantiateWall.parent = transform;
		}
	}
}
