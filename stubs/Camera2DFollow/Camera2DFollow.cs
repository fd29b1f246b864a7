// Stand-in for Unity's Standard Assets 2D camera (Camera2DFollow): plain, the camera follows its target without damping.
using UnityEngine;

namespace UnityStandardAssets._2D {
	public class Camera2DFollow : MonoBehaviour {
		public Transform target;

		// After the target has moved this frame: take its x and y, keep the camera's own z.
		void LateUpdate () {
			if (target == null)
				return;
			Vector3 p = target.position;
			transform.position = new Vector3 (p.x, p.y, transform.position.z);
		}
	}
}
