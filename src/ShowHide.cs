/*
 * Slides a RectTransform between the anchored position captured in Awake and hidePosition, either
 * at once or as a timed move. show and hide store a MoveData that starts from the current
 * position, so a move begun mid-way starts where the last one left off; Update then eases along
 * the curve until duration has passed.
 */
using UnityEngine;

public class ShowHide: MonoBehaviour {
	private struct MoveData {
		internal float startTime;
		internal Vector2 from, to;
	}

	[SerializeField]
	private float duration = 0.5f;

	[SerializeField]
	private Vector2 hidePosition;

	[SerializeField]
	private AnimationCurve curve;

	private Vector2 startPosition;

	private MoveData? move;

	private RectTransform rectTransform;

	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		startPosition = rectTransform.anchoredPosition;
	}

	private void Start()
	{
	}

	public void show(bool animated, float delay = 0f)
	{
		if( animated )
		{
			move = new MoveData() {
				startTime = Time.timeSinceLevelLoad + delay,
				from = rectTransform.anchoredPosition,
				to = startPosition
			};
		}
		else
		{
			rectTransform.anchoredPosition = startPosition;
		}
	}

	public void hide(bool animated, float delay = 0f)
	{
		if( animated )
		{
			move = new MoveData() {
				startTime = Time.timeSinceLevelLoad + delay,
				from = rectTransform.anchoredPosition,
				to = hidePosition
			};
		}
		else
		{
			rectTransform.anchoredPosition = hidePosition;
		}
	}

	private void Update()
	{
		if( move != null )
		{
			updatePosition(move.Value);
		}
	}

	private void updatePosition(MoveData data)
	{
		// Clamping at zero holds the curve at its start value during any delay; with duration 0.5,
		// passed 0.25 evaluates the curve at 0.5.
		float passed = Mathf.Max(Time.timeSinceLevelLoad - data.startTime, 0f);

		if( passed > duration )
		{
			rectTransform.anchoredPosition = data.to;
			move = null;
		}

		float progress = curve.Evaluate(passed / duration);
		rectTransform.anchoredPosition = data.from + (data.to - data.from) * progress;
	}
}
