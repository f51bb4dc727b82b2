/*
 * Plays a one-shot scale pulse. perform records the start time and direction, and Update then
 * drives the curve until delay plus duration has passed. Each frame the curve factor times size is
 * added to the scale captured in Start.
 */
using UnityEngine;

public class TrainSelect : MonoBehaviour
{
	[SerializeField] private AnimationCurve curve;
	[SerializeField] private float size;
	[SerializeField] private float duration;
	[SerializeField] private float delay;

	private float? startTime;
	private bool inverse;

	private Vector3 startScale;

	void Start()
	{
		startScale = transform.localScale;
	}

	public void perform(bool inverse)
	{
		this.inverse = inverse;
		this.startTime = Time.timeSinceLevelLoad;
	}

	void Update()
	{
		this.updateScale();
	}

	void updateScale()
	{
		if (this.startTime == null)
			return;
		// Once the window has passed, the animation stops and keeps the scale from the last frame
		// it set.
		if (this.startTime.Value + this.duration + this.delay < Time.timeSinceLevelLoad)
		{
			this.startTime = null;
			return;
		}

		// Progress stays at 0 during the delay. For example, with delay 0.5 and duration 1, at 1.0
		// s after perform progress is 0.5.
		float progress = Mathf.Clamp((Time.timeSinceLevelLoad - (this.startTime.Value + this.delay)) / this.duration, 0, 1);
		float factor = curve.Evaluate(progress);
		// Inverse plays the curve mirrored, running from 1 - f(0) toward 1 - f(1).
		if (this.inverse) factor = 1 - factor;
		this.transform.localScale = startScale + Vector3.one * factor * size;
	}
}
