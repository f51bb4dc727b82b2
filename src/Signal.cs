/*
 * Flashes a signal while a Train is inside its trigger: entry stores the train unless dontTrigger
 * is set, Update swaps Red and Green every 0.25 seconds, and the tracked train leaving sets it
 * back to None.
 */
using UnityEngine;

public class Signal : MonoBehaviour {
	
	public Renderer mesh;
	float time;
	bool state;
	public bool dontTrigger;
	private GameObject tracking;

	enum SignalState {
		Red, Green, None
	};

	void Start () {
		setState (SignalState.None);
	}
	
	// Update is called once per frame
	void Update () {

		if (tracking) {
			time += Time.deltaTime;
			if (time > 0.25f) {
				// Subtracting instead of zeroing keeps the leftover time, so the flash rate does
				// not drift with frame length.
				time -= 0.25f;
				state = !state;
				if (state) {
					setState (SignalState.Red);
				} else {
					setState (SignalState.Green);
				}
			}
		}
	}

	void setState(SignalState state) {
		// Renderer.materials returns per-renderer instances, whose names carry the " (Instance)"
		// suffix matched here.
		foreach (Material mat in mesh.materials) {
				if (mat.name == "Signal Stop (Instance)") {
					mat.color = state == SignalState.Red ? Color.red : Color.gray;
				} else if (mat.name == "Signal-Go (Instance)") {
					mat.color = (state == SignalState.Green) ? Color.red : Color.gray;
				}
		}

		AudioSource source = GetComponent<AudioSource> ();
		if (state != SignalState.None && !source.isPlaying) {
			source.Play ();
		} else if (state == SignalState.None && source.isPlaying) {
			source.Stop ();
		}

	}

	void OnTriggerEnter (Collider other) {
		if (other.GetComponent<Train> () != null && !dontTrigger) {
			tracking = other.gameObject;
		}
	}
	void OnTriggerExit (Collider other) {
		if (other.gameObject == tracking) {
			tracking = null;
			setState (SignalState.None);
		}

	}
		
}
