/*
 * Moves a UI element's anchored position from origin to target over duration seconds, with the
 * path shaped by a curve. A run is started by Start, by OnEnable or by calling perform. While
 * startTime is set, Update calls updatePosition each frame. When targetTransform is assigned,
 * perform first schedules itself through Dispatch.after with 0.01. That callback turns the
 * transform's bottom-left corner into the parent's local space, stores the result as the target,
 * clears targetTransform and runs perform again.
 */
using UnityEngine;
using UnityEngine.UI;

public class Move : MonoBehaviour
{
	public float duration = 0.5f;
	public Vector2 origin;
	public Vector2 target;
	public RectTransform targetTransform;

	/// <summary>
	/// Null when idle. Otherwise it is the level time the run starts at, which lies ahead of now by
	/// any delay.
	/// </summary>
	private float? startTime;

	[SerializeField] private Trigger trigger;
	[SerializeField] private float delay;
	[SerializeField] private AnimationCurve curve;

	private RectTransform rectTransform;
	/// <summary>
	/// Reused buffer for GetWorldCorners, which fills four corners starting at the bottom-left, the
	/// one read here.
	/// </summary>
	private Vector3[] corners = new Vector3[4];

	private enum Trigger
	{
		None,
		Start,
		OnEnable
	}

	private void Start()
	{
		if (trigger == Trigger.Start)
		{
			perform(delay);
		}
	}

	private void OnEnable()
	{
		rectTransform = GetComponent<RectTransform>();
		if (trigger == Trigger.OnEnable)
		{
			perform(delay);
		}
	}

	private void Update()
	{
		if (startTime != null)
		{
			updatePosition(startTime.Value);
		}
	}

	private Vector2 calculatedTarget()
	{
		if (targetTransform != null)
		{
			// let's get our target in OUR local space
			targetTransform.GetWorldCorners(corners);

			// screen space
			var screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, corners[0]);

			// SAME SCREEN SPACE in local coordinates
			RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), screenPoint, Camera.main, out var localPoint);

			return localPoint;
		}
		return target;
	}

	private void updatePosition(float time)
	{
		// Once the run is over, the element snaps exactly to the target and per-frame updates
		// stop.
		if (time + duration < Time.timeSinceLevelLoad)
		{
			startTime = null;
			rectTransform.anchoredPosition = target;
			return;
		}

		// During a delay the elapsed time is negative, so it is clamped to 0 and the element stays
		// at the origin. Example: duration 0.5 and 0.25 s elapsed reads the curve at 0.5.
		time = Mathf.Max((Time.timeSinceLevelLoad - time) / duration, 0f);
		var progress = curve.Evaluate(time);
		rectTransform.anchoredPosition = origin + (target - origin) * progress;
	}

	public void perform(float delay = 0f, bool inverse = false)
	{
		if (targetTransform != null)
		{
			Dispatch.after(this, 0.01f, () => {
				target = calculatedTarget();
				targetTransform = null;
				perform(delay, inverse);
			});
			return;
		}

		// Inverse swaps the endpoints so the element runs back. Otherwise the run starts from
		// wherever the element sits now.
		if (inverse)
		{
			var temp = target;
			target = origin;
			origin = temp;
		} else
		{
			targetTransform = null;
			origin = rectTransform.anchoredPosition;
		}

		startTime = Time.timeSinceLevelLoad + delay;
		// Applies the first frame at once, so the element does not show a stale position until the
		// next Update.
		updatePosition(startTime.Value);
	}
}
