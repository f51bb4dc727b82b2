/*
 * Fades a UI element along a curve for a thunder flash and replays it on its own: whenever it is
 * idle, Update schedules the next flash 10 to 14 whole seconds later. animate can also be called
 * directly, and it plays any attached AudioSource at once, even when the fade is delayed.
 */
using System;
using UnityEngine;

public class ThunderAnimation : MonoBehaviour {

	[SerializeField]
	private float duration;

	[SerializeField]
	private AnimationCurve curve;

	private CanvasRenderer canvasRenderer;
	private float? startTime;
	private float? waitTime;

	private void Awake() {
		canvasRenderer = GetComponent<CanvasRenderer>();
	}

	private void OnEnable() {
		canvasRenderer.SetAlpha(0f);
	}

	public void animate(float delay = 0f) {
		startTime = Time.timeSinceLevelLoad + delay;
		AudioSource audioSource = GetComponent<AudioSource>();
		if( audioSource != null ) {
			audioSource.Play();
		}
	}

	private void Update() {
		updateAlpha();

		if( startTime == null ) {
			if( waitTime == null ) {
				waitTime = Time.timeSinceLevelLoad + UnityEngine.Random.Range(10, 15);
			} else if( Time.timeSinceLevelLoad > waitTime ) {
				animate();
				waitTime = null;
			}
		}
	}

	private void updateAlpha() {
		if( startTime == null ) {
			return;
		}

		if( Time.timeSinceLevelLoad > startTime + duration ) {
			// Alpha is not reset here, so it stays at the curve's last evaluated value.
			startTime = null;
			return;
		}

		float progress = (Time.timeSinceLevelLoad - (float) startTime) / duration;
		progress = progress < 0 ? 0 : progress > 1 ? 1 : progress;
		canvasRenderer.SetAlpha(curve.Evaluate(progress));
	}
}
