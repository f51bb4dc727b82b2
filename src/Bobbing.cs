/*
 * Tilts the object about its local z axis and back over two bobTime intervals after each StartBob,
 * scaled and signed by bobDir; SetDir changes direction mid-bob without restarting the timer.
 */
using UnityEngine;

public class Bobbing : MonoBehaviour {

	public float bobAngle = 25, bobTime = 0.1f;
	private float sinceStartBob, zOnTap, bobDir;

	Vector3 initialRotation;
    
	void Awake () {
		initialRotation = transform.localEulerAngles;
		zOnTap = transform.localEulerAngles.z;
	}

	public void SetDir(float bobDir)
	{
		this.bobDir = bobDir;
	}
    
	public void StartBob(float bobDir) {
		this.bobDir = bobDir;
		sinceStartBob = 0;
		var eulers = transform.localEulerAngles;
		eulers.z = zOnTap;
		transform.localEulerAngles = eulers;
	}

	void Update() {
		if (sinceStartBob > bobTime * 2) return;
		float bobPct = 0f;
		// Rises linearly then falls: with bobTime 0.1 and bobAngle 25, at 0.15 seconds bobPct is
		// 0.5, giving a 12.5 degree tilt times bobDir.
		if (sinceStartBob < bobTime) {
			bobPct = sinceStartBob / bobTime;
		} else if (sinceStartBob < bobTime * 2) {
			float backDelta = sinceStartBob - bobTime;
			bobPct = 1f - (backDelta / bobTime);
		}
		var eulers = transform.localEulerAngles;
		eulers.z = zOnTap + bobAngle * bobPct * bobDir;
		transform.localEulerAngles = eulers;
		sinceStartBob += Time.deltaTime;
		if (sinceStartBob > bobTime * 2) {
			// When the bob ends, the rotation captured in Awake is restored.
			transform.localEulerAngles = initialRotation;
		}
	}
}
