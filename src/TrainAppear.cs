/*
 * Slides an object along its local forward axis by a curve-shaped offset after a delay. perform
 * records the start time and picks the forward or inverse curve. Update maps the time elapsed
 * after the delay to a progress from 0 to 1, scales the curve value by distance, and offsets from
 * the position saved in Start.
 */
using UnityEngine;

public class TrainAppear : MonoBehaviour {
	[SerializeField]
	private AnimationCurve curve;
	[SerializeField]
	private AnimationCurve inverseCurve;

	public float distance;
	public float duration;
	public float delay;
	private float? startTime;
	private bool inverse;
	private Vector3 startPosition;

	void Start() {
		startPosition = transform.localPosition;
		perform(false);
	}

	public void perform(bool inverse) {
		this.inverse = inverse;
		startTime = Time.timeSinceLevelLoad;
	}

	void Update() {
		updatePosition();
	}

	void updatePosition() {
		if (startTime == null) return;

		// Done
		if (startTime + duration + delay < Time.timeSinceLevelLoad) {
			startTime = null;
			return;
		}

		var activeCurve = inverse ? inverseCurve : curve;
		// Progress stays 0 until the delay ends. With delay 1 and duration 2, one second after the
		// delay it is 0.5.
		var progress = Mathf.Clamp((Time.timeSinceLevelLoad - (startTime.Value + delay)) / duration, 0, 1);
		var offset = activeCurve.Evaluate(progress) * distance;
		transform.localPosition = startPosition + Vector3.forward * offset;
	}
}
