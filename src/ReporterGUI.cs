/*
 * Forwards each OnGUI pass to the Reporter's drawing on the same object.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour {
	private Reporter reporter;

	void Awake () {
		this.reporter = this.gameObject.GetComponent<Reporter>();
	}
	
	void OnGUI () {
		this.reporter.OnGUIDraw();
	}
}
