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
		// The mouse z of 0 gives the camera's z: the bullet is put on the panel's plane instead.
		point.z = transform.position.z;
		Transform bullet = Instantiate(bulletPrefab, point, Quaternion.identity) as Transform;
		bullet.parent = this.transform;
		bullet.name="bullet";
	}
}
