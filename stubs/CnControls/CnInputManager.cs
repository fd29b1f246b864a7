// Stand-in for the CnControls asset (CnInputManager): plain, the on-screen joystick's axes are Input's axes, which the host sets.
using UnityEngine;

namespace CnControls {
	public static class CnInputManager {
		// The joystick's axis of that name, e.g. "Horizontal" or "Vertical" (set with Input.SetAxis).
		public static float GetAxis (string axisName) {
			return Input.GetAxis (axisName);
		}
	}
}
