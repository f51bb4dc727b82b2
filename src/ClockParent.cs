/*
 * Moves three clocks' start points to a shared elapsed-time slider whenever it changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ClockParent : MonoBehaviour {
	public Clock greenClock;
	public Clock yellowClock;
	public Clock redClock;

	[Range(0f, 1f)] public float timeElapsed = 0f;
	private float _timeElapsed = 0f;

	void Update() {
		if (timeElapsed != _timeElapsed) {
			_timeElapsed = timeElapsed;

			greenClock.start = timeElapsed;
			// Max keeps a later start, so lowering timeElapsed rewinds green but not yellow or
			// red.
			yellowClock.start = Mathf.Max(timeElapsed, yellowClock.start);
			redClock.start = Mathf.Max(timeElapsed, redClock.start);
		}
	}
}
