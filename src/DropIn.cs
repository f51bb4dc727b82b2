/*
 * Fades a CanvasGroup in along an ease-in-out curve over duration seconds. The fade is started by
 * perform, either called directly or run on Start or OnEnable as trigger selects. The nullable
 * start time acts as the running flag: Update keeps evaluating while it is set, and updateFade
 * clears it once the fade has ended.
 */
using UnityEngine;

public class DropIn : MonoBehaviour
{
	[SerializeField]
	private float duration = 0.5f;
	private AnimationCurve curve = AnimationCurve.EaseInOut (0f, 0f, 1f, 1f);
	private float? startTime;
	
	[SerializeField]
	private Trigger trigger;
	[SerializeField]
	private float delay;
	enum Trigger
	{
		None, Start, OnEnable
	}
	
	private Vector3 startPosition;
	CanvasGroup canvasGroup;
	RectTransform rectTransform;
	
	void Awake ()
	{
		canvasGroup = GetComponent <CanvasGroup> ();
		rectTransform = GetComponent <RectTransform>();
	}

	void Start ()
	{
		startPosition = rectTransform.localPosition;
		if (trigger == Trigger.Start) {
			perform (delay);
		}
	}
	
	void OnEnable ()
	{
		if (trigger == Trigger.OnEnable) {
			perform (delay);
		}
	}
	
	void Update ()
	{
		if (startTime != null) {
			updateFade ((float)startTime);
		}
	}
	
	void updateFade (float time)
	{
		if (time + duration < Time.timeSinceLevelLoad) {
			startTime = null;
			return;
		}
		// Before a delayed start, elapsed time is clamped to 0, which gives alpha 0. For example,
		// perform(1) at time 10 with duration 0.5 starts at 11, and at 11.25 the curve gives 0.5.
		time = Mathf.Max (Time.timeSinceLevelLoad - time, 0);
		float alpha = curve.Evaluate (time / duration);
		canvasGroup.alpha = alpha;
	}

	void updatePosition (float time)
	{
		time = Mathf.Max (Time.timeSinceLevelLoad - time, 0);
		float progress = curve.Evaluate(time / duration);
		rectTransform.localPosition = startPosition - new Vector3(0, 100 - progress * 100, 0);
	}

	
	public void perform (float delay = 0)
	{
		startTime = Time.timeSinceLevelLoad + delay;
		updateFade ((float)startTime);
	}
}
