/*
 * Shakes the object's local position around the rest spot captured in Awake, started by Start,
 * OnEnable or a call to perform, with an optional delay. Once started, Update recomputes the
 * offset every frame from the stored start time.
 */
using UnityEngine;

public class Shake: MonoBehaviour {
	private enum Trigger
	{
		None,
		Start,
		OnEnable
	};

	[SerializeField]
	private float duration = 0.5f;

	[SerializeField]
	private bool allAxis;

	[SerializeField]
	private float intensity = 10f;

	private float? startTime;

	[SerializeField]
	private Trigger trigger;

	[SerializeField]
	private float delay;

	private Vector3 startPosition;

	private Transform transform;

	private void Awake()
	{
		transform = GetComponent<Transform>();
		// The rest position is taken in Awake, so a perform from OnEnable measures from it.
		startPosition = transform.localPosition;
	}

	private void Start()
	{
		if( trigger == Trigger.Start )
		{
			perform(delay);
		}
	}

	private void OnEnable()
	{
		if( trigger == Trigger.OnEnable )
		{
			perform(delay);
		}
	}

	private void Update()
	{
		if( startTime.HasValue )
		{
			updatePosition(startTime.Value);
		}
	}

	private void updatePosition(float time)
	{
		time = Time.timeSinceLevelLoad - time;

		if( allAxis )
		{
			// The lower clamp keeps Log10 off zero; a sine of 100 radians over the run is scaled
			// by 1 − log10(10p), which is 1 at p = 0.1 and 0 at p = 1, so the object settles back
			// on its rest position.
			float progress = Mathf.Clamp(time / duration, 0.00001f, 1f);
			float shakeValue = Mathf.Sin(100f * progress) * (1f - Mathf.Log10(progress * 10f));

			transform.localPosition = startPosition - new Vector3 (shakeValue*intensity, shakeValue*intensity, shakeValue*intensity);
		}
		else
		{
			float progress = Mathf.Clamp(time / duration, 0.00001f, 1f);
			float shakeValue = Mathf.Sin(100f * progress) * (1f - Mathf.Log10(progress * 10f));

			transform.localPosition = startPosition - new Vector3(0f, shakeValue * intensity, 0f);
		}
	}

	public void perform(float delay = 0f)
	{
		startTime = Time.timeSinceLevelLoad + delay;
		updatePosition(startTime.Value);
	}
}
