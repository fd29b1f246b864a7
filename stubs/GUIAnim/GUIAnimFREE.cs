// Stand-in for the GUIAnimFREE asset (GUIAnimFREE and GUIAnimSystemFREE.eGUIMove): plain, it records moves in and out and animates nothing.
using UnityEngine;

public static class GUIAnimSystemFREE {
	// Which elements a move applies to.
	public enum eGUIMove {
		Self,
		SelfAndChildren
	}
}

// A UI element that can be moved into or out of the screen. Here the move is only recorded in
// movedIn, so the host and the tests can see it; activeSelf is left alone.
public class GUIAnimFREE : MonoBehaviour {
	public bool movedIn;

	public void MoveIn (GUIAnimSystemFREE.eGUIMove how) {
		Move (how, true);
	}

	public void MoveOut (GUIAnimSystemFREE.eGUIMove how) {
		Move (how, false);
	}

	void Move (GUIAnimSystemFREE.eGUIMove how, bool moveIn) {
		movedIn = moveIn;
		if (how == GUIAnimSystemFREE.eGUIMove.SelfAndChildren)
			MoveChildren (transform, moveIn);
	}

	// Every GUIAnimFREE below t, inactive objects too.
	static void MoveChildren (Transform t, bool moveIn) {
		for (int i = 0; i < t.childCount; i++) {
			Transform child = t.GetChild (i);
			foreach (GUIAnimFREE anim in child.GetComponents<GUIAnimFREE> ())
				anim.movedIn = moveIn;
			MoveChildren (child, moveIn);
		}
	}
}
