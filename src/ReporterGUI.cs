/*
 * Passes each OnGUI call to the Reporter component on the same object.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour {
	Reporter reporter;
	
	void Awake () {
		reporter = this.gameObject.GetComponent<Reporter>();
	}
	
	void OnGUI () {
		reporter.OnGUIDraw();
	}
}
