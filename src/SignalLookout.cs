/*
 * While any Train is inside this trigger, the linked Signal ignores train entries, so it does not
 * start flashing.
 */
using UnityEngine;

public class SignalLookout : MonoBehaviour {
	public Signal parent;

	void OnTriggerEnter (Collider other) {
		if (other.GetComponent<Train> () != null) {
			parent.dontTrigger = true;
		}
	}
	void OnTriggerExit (Collider other) {
		if (other.GetComponent<Train> () != null) {
			parent.dontTrigger = false;
		}
	}
}
