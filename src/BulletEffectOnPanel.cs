using UnityEngine;

public class BulletEffectOnPanel : MonoBehaviour {

	public Transform bulletPrefab;
	
	/// <summary>
	/// Needs a collider on this object for OnMouseDown to fire.
	/// </summary>
	void OnMouseDown() 
	{
		//point of touch
		Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// With a mouse z of 0, the bullet lands at the camera's z.
		Transform bullet = Instantiate(bulletPrefab, point, Quaternion.identity) as Transform;
		bullet.parent = this.transform;
		bullet.name="bullet";
	}
}
