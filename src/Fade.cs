/*
 * Fades a CanvasGroup's alpha along an ease-in-out curve, either forward to 1 or inverse to 0.
 * perform records a start time, which may be delayed, and Update then calls updateFade each frame
 * until the duration has passed. At that point alpha snaps to its end value, the start time is
 * cleared, and the object can be deactivated after a fade-out. A fade can also start by itself on
 * Start or OnEnable, as chosen by the serialized trigger.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class Fade : MonoBehaviour
{
	#region Private Properties

	/// <summary>
	/// Null when no fade is running; it can lie in the future while a delay is pending.
	/// </summary>
	float? startTime;
	bool inverse;
	CanvasGroup _canvasGroup;
	AnimationCurve curve = AnimationCurve.EaseInOut (0, 0, 1, 1);

	[SerializeField] bool startsInverse;
	[SerializeField] public float duration = 0.5f;
	[SerializeField] Trigger trigger;
	[SerializeField] float delay;
	public bool disableOnFadeOut;
	#endregion

	#region Accessors

	public bool DisableOnFadeOut
	{
		get
		{
			return disableOnFadeOut;
		}
		set
		{
			disableOnFadeOut = value;
		}
	}

	CanvasGroup canvasGroup
	{
		get
		{
			if (_canvasGroup == null)
			{
				_canvasGroup = GetComponent<CanvasGroup>();
			}

			return _canvasGroup;
		}
	}
	#endregion

	#region Unity lifecycle

	void Awake ()
	{
	}

	void Start ()
	{
		if (trigger == Trigger.Start)
		{
			perform(delay, startsInverse, true);
		}
	}

	void OnEnable ()
	{
		if (trigger == Trigger.OnEnable)
		{
			perform(delay, startsInverse, true);
		}
	}

	void Update ()
	{
		if (startTime != null)
		{
			updateFade ((float)startTime);
		}
	}
	#endregion

	#region Private methods

	void updateFade (float time)
	{
		// Past start plus duration, alpha is set exactly to its end value, because frames rarely
		// land on the curve's final point.
		if (time + duration < Time.time)
		{
			startTime = null;
			canvasGroup.alpha = inverse ? 0 : 1;

			if (inverse && disableOnFadeOut)
			{
				gameObject.SetActive (false);
			}

			return;
		}

		// During a delay Time.time is before the start, so elapsed time clamps to 0 and alpha
		// holds the curve start: 0 for a fade-in, 1 for a fade-out.
		time = Mathf.Max (Time.time - time, 0);

		float alpha = curve.Evaluate (time / duration);

		if (inverse)
		{
			alpha = 1 - alpha;
		}

		canvasGroup.alpha = alpha;
	}
	#endregion

	#region Public methods

	public void fadeIn()
	{
		perform();
	}

	public void fadeOut()
	{
		perform(0, true);
	}

	public void perform (float delay = 0, bool inverse = false, bool force = false)
	{
		// Fading in activates the object first, since Update does not run on an inactive object.
		if (! inverse)
		{
			gameObject.SetActive (true);
		}

		// Without force, a fade whose alpha is already at its target returns early; Start and
		// OnEnable pass force so they always restart.
		if (! force)
		{
			if (inverse && canvasGroup.alpha == 0)
			{
				return;
			}

			if (! inverse && canvasGroup.alpha == 1)
			{
				return;
			}
		}

		this.inverse = inverse;
		startTime = Time.time + delay;
		// The first step is applied at once, so alpha changes in the same frame the fade starts.
		updateFade ((float)startTime);
	}

	/// <summary>
	/// Sets alpha instantly and cancels any running fade.
	/// </summary>
	public void setVisible (bool visible)
	{
		canvasGroup.alpha = visible ? 1 : 0;
		startTime = null;
	}

	#endregion

	//
	// Inner types
	//

	enum Trigger
	{
		None,
		Start,
		OnEnable
	}
}
