/*
 * Counts wagons inside a trigger volume on the parent TrackSwitch and notifies the switch when the
 * last wagon leaves.
 */
using UnityEngine;

public class TrackSwichCollider : MonoBehaviour {
	private TrackSwitch trackSwitch;

	void Start() {
		trackSwitch = transform.parent.gameObject.GetComponent<TrackSwitch>();
	}

	void OnTriggerEnter(Collider other) {
		if (other.GetComponent<Wagon>() != null) {
			trackSwitch.insideObjects += 1;
		}
	}

	void OnTriggerExit(Collider other) {
		if (other.GetComponent<Wagon>() != null) {		
			trackSwitch.insideObjects -= 1;
			if (trackSwitch.insideObjects == 0) {
				trackSwitch.onFreeOfObstacles();
			}
		}
	}
}
