/*
 * Animates a RectTransform's anchored position, anchors and pivot together, from their current
 * values to a target set. The change is shaped by a curve over duration seconds of Time.time.
 * perform stores the start and end values in an Animation, and Update interpolates them each frame
 * until progress passes 1. setPosition jumps straight to a target and cancels any running
 * animation.
 */
using UnityEngine;

public sealed class PanelMove : MonoBehaviour
{
	[SerializeField] private RectTransform rect;
	[SerializeField] public float duration;
	[SerializeField] private AnimationCurve curve;
	private struct Animation
	{
		public float startTime;
		public Vector2 moveFrom;
		public Vector2 moveTo;
		public Vector2 anchorMinFrom;
		public Vector2 anchorMinTo;
		public Vector2 anchorMaxFrom;
		public Vector2 anchorMaxTo;
		public Vector2 pivotFrom;
		public Vector2 pivotTo;
	};
	/// <summary>
	/// Null when no animation is running.
	/// </summary>
	private Animation? state = null;

	private void OnValidate()
	{
		if (rect == null)
		{
			this.rect = GetComponent<RectTransform>();
		}
	}

	private void Update()
	{
		if (this.state == null)
		{
			return;
		}

		var state = this.state.Value;
		// Progress is negative during the delay and is clamped before the curve reads it, so the
		// panel holds its start values. Example: duration 0.5 and 0.75 s elapsed gives 1.5,
		// clamped to 1.
		var progress = (Time.time - state.startTime) / duration;
		var curvedProgress = curve.Evaluate(Mathf.Clamp01(progress));

		updateProgress(state, curvedProgress);

		// The frame that passes 1 has already written the end values through the clamp, so
		// clearing afterwards leaves the panel exactly on target.
		if (progress > 1)
		{
			this.state = null;
		}
	}

	private void updateProgress(Animation state, float progress)
	{
		// Vector2.Lerp clamps its factor to 0..1, so curve values outside that range are cut off.
		this.rect.anchoredPosition = Vector2.Lerp(state.moveFrom, state.moveTo, progress);
		this.rect.anchorMin = Vector2.Lerp(state.anchorMinFrom, state.anchorMinTo, progress);
		this.rect.anchorMax = Vector2.Lerp(state.anchorMaxFrom, state.anchorMaxTo, progress);
		this.rect.pivot = Vector2.Lerp(state.pivotFrom, state.pivotTo, progress);
	}

	public void setPosition(RectTransform target)
	{
		this.rect.anchoredPosition = target.anchoredPosition;
		this.rect.anchorMin = target.anchorMin;
		this.rect.anchorMax = target.anchorMax;
		this.rect.pivot = target.pivot;
		state = null;
	}

	public void perform(RectTransform target, float delay = 0f)
	{
		var position = target.anchoredPosition;

		Vector2? maxAnchor = target.anchorMax;

		perform(position, target.anchorMin, maxAnchor, target.pivot, delay);
	}

	/// <summary>
	/// An omitted maxAnchor or pivot falls back to minAnchor. Example: minAnchor (0.5, 1) with no
	/// pivot also moves the pivot to (0.5, 1).
	/// </summary>
	public void perform(Vector2 position, Vector2 minAnchor, Vector2? maxAnchor = null, Vector2? pivot = null, float delay = 0f)
	{
		this.state = new Animation() {
			startTime = Time.time + delay,
			moveFrom = rect.anchoredPosition,
			anchorMinFrom = rect.anchorMin,
			anchorMaxFrom = rect.anchorMax,
			pivotFrom = rect.pivot,
			moveTo = position,
			anchorMinTo = minAnchor,
			anchorMaxTo = maxAnchor != null ? maxAnchor.Value : minAnchor,
			pivotTo = pivot != null ? pivot.Value : minAnchor
		};
	}
}
