/*
 * Flashes a CanvasGroup: while idle, each frame has a 1 in 100 chance of starting a flash whose
 * alpha follows sin(tπ), peaking at half a second and back to zero after one second.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public sealed class Shimmer: MonoBehaviour {
	private CanvasGroup canvasGroup;
	private float? startTime;

	private void Awake() {
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0f;
	}

	private void Update() {
		if (startTime != null) {
			float time = Time.timeSinceLevelLoad - (float) startTime;
			if (time > 1) {
				startTime = null;
				canvasGroup.alpha = 0f;
			} else {
				canvasGroup.alpha = Mathf.Sin(time * Mathf.PI);
			}
		} else if (Random.Range(0, 100) == 1) {
			startTime = Time.timeSinceLevelLoad;
		}
	}
}
