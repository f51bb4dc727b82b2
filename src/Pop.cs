/*
 * Scales its GameObject in or out over duration seconds by multiplying initialScale by a curve
 * value. perform picks curve or inverseCurve, activates the object for a pop-in, stores a start
 * time and fires onPop. Update then calls updatePop each frame until that time has passed. Start
 * and OnEnable can trigger a pop-in. A finished inverse pop on an OnEnable-triggered object can
 * disable or destroy it.
 */
using UnityEngine;
using UnityEngine.Events;

public class Pop : MonoBehaviour 
{
	private float? startTime;

	[SerializeField] private Trigger trigger;
	[SerializeField] private float delay;
	[SerializeField] private AnimationCurve curve;
	[SerializeField] private AnimationCurve inverseCurve;
	private Vector3 initialScale;
	[SerializeField] private bool useInitialScale;

	private AnimationCurve currentCurve;

	[SerializeField] private UnityEvent onPop;

	[SerializeField] private float duration = 0.5f;
	[SerializeField] private OnComplete onCompleteInverse = OnComplete.Disable;

	private enum Trigger
	{
		None,
		Start,
		OnEnable
	}

	private enum OnComplete
	{
		None,
		Disable,
		Destroy
	}

	private void Start()
	{
		// A near-zero scale means no scale has been captured yet, so one is taken here.
		if (initialScale.magnitude < 0.001f)
		{
			if (useInitialScale)
			{
				initialScale = transform.localScale;
			} else
			{
				initialScale = Vector3.one;
			}
		}
		// Set before any run so that updatePop always has a curve to read.
		currentCurve = curve;

		if (trigger == Trigger.Start || trigger == Trigger.OnEnable)
		{
			// Skipped when a run has already begun, so the pop does not restart.
			if (startTime == null)
			{
				perform(delay, false);
			}
		}
	}

	private void OnEnable()
	{
		// Recaptured on every enable. With useInitialScale, a zero scale left by a pop-out keeps
		// the scale captured before it.
		if (useInitialScale)
		{
			if (transform.localScale.magnitude >= 0.001f) initialScale = transform.localScale;
		} else
		{
			initialScale = Vector3.one;
		}

		if (trigger == Trigger.OnEnable)
		{
			if (startTime == null)
			{
				perform(delay, false);
			}
		}
	}

	private void Update()
	{
		if (startTime != null)
		{
			updatePop(startTime.Value);
		}
	}

	private void updatePop(float time)
	{
		if (time + duration < Time.time)
		{
			startTime = null;
			// The last frame uses the curve's value at 1, so an inverse curve ending at 0 leaves
			// the object at zero scale.
			transform.localScale = initialScale * currentCurve.Evaluate(1);
			if (currentCurve == inverseCurve)
			{
				// Disabling or destroying happens only for OnEnable-triggered objects.
				if (trigger == Trigger.OnEnable)
				{
					switch (onCompleteInverse)
					{
						case OnComplete.Disable:
							gameObject.SetActive(false);
							break;
						case OnComplete.Destroy:
							Destroy(gameObject);
							break;
						case OnComplete.None:
							break;
					}
				}
			}
			return;
		}

		// Clamped to 0 during the delay. Example: duration 0.5 and 0.2 s elapsed reads the curve
		// at 0.4.
		var elapsed = Mathf.Max(Time.time - time, 0f);

		var relativeTime = elapsed / duration;

		var scaleMultiplier = currentCurve.Evaluate(relativeTime);

		transform.localScale = initialScale * scaleMultiplier;
	}

	public void uiperform(bool inverse)
	{
		perform(delay, inverse);
	}

	public void perform(float delay = 0f, bool inverse = false)
	{
		if (!inverse)
		{
			// Only pop-ins activate the object; a pop-out leaves that to the completion step.
			gameObject.SetActive(true);
		}
		currentCurve = inverse ? inverseCurve : curve;
		startTime = Time.time + delay;
		updatePop(startTime.Value);

		onPop.Invoke();
	}

	public void setObjectActive(bool active, bool animated = true)
	{
		if (!animated)
		{
			gameObject.SetActive(active);
		} else
		{
			if (active)
			{
				perform(delay, false);
			} else
			{
				// Hiding starts at once, ignoring the configured delay.
				perform(0f, true);
			}
		}
	}
}
