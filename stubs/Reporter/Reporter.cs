// Stand-in for the Reporter asset (the in-game log viewer): plain, nothing is drawn; the draws are counted.
using UnityEngine;

public class Reporter : MonoBehaviour {
	// How many times the viewer was asked to draw.
	public int drawCount;

	public void OnGUIDraw () {
		drawCount++;
	}
}
