/*
 * Shows an integer with thousands separators in a Text label. It can hide the number at zero and
 * show its sign in a second label. setValue writes the number at once. setValueAnimated stores an
 * Animation, and Update advances it each frame, rewriting the text and retriggering a counting
 * sound until its span has passed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class NumberLabel : MonoBehaviour
{
	[SerializeField] private Text text;
	private int value;

	/// <summary>
	/// Counts linearly from from to to over speed seconds starting at start, so speed is a
	/// duration, not a rate.
	/// </summary>
	private struct Animation
	{
		internal float start;
		internal float speed;
		internal int from;
		internal int to;

		public int valueAtTime(float time)
		{
			// The count rate in units per second. Example: 0 to 100 with
			// speed 0.4 gives 250 per second.
			var countRate = (to - from) / speed;
			return from + Mathf.RoundToInt(countRate * (Time.timeSinceLevelLoad - start));
		}

		public bool isDoneAtTime(float time)
		{
			return time > start + speed;
		}
	}

	private Animation? animation;

	[SerializeField] private bool hideAtZero;
	[SerializeField] private Text signLabel;
	[SerializeField] private FastSpin spin;

	public AudioSource countingSound;

	private void OnValidate()
	{
		text = GetComponent<Text>();
	}

	private void Awake()
	{
		updateValue();
	}

	public void setValue(int value)
	{
		this.value = value;
		updateValue();
	}

	public void setValue(int value, bool animated)
	{
		if (animated)
		{
			setValueAnimated(value, 0.4f);
		} else
		{
			setValue(value);
		}
	}

	public void setValueAnimated(int value, float speed = 1f)
	{
		// Starts from the value currently shown, so a new call during a count continues from the
		// partly counted number.
		animation = new Animation {
			from = this.value,
			to = value,
			start = Time.timeSinceLevelLoad,
			speed = speed
		};

		if (spin != null)
		{
			spin.startSpinning();
		}
	}

	private void Update()
	{
		if (animation != null)
		{
			var animation = this.animation.Value;
			// When the span is over, the exact target is written, because the rounded linear value
			// need not land on it.
			if (animation.isDoneAtTime(Time.timeSinceLevelLoad))
			{
				this.value = animation.to;
				this.animation = null;
			} else
			{
				this.value = animation.valueAtTime(Time.timeSinceLevelLoad);
			}
			updateValue();

			if (countingSound != null)
			{
				// Restarts the sound when it is silent or has played past 0.05 s, which gives a
				// fast tick while counting.
				if (!countingSound.isPlaying || countingSound.time > 0.05f)
				{
					countingSound.Play();
				}
			}
		}
	}

	private void updateValue()
	{
		if (hideAtZero && value == 0)
		{
			this.text.text = string.Empty;
			if (signLabel != null)
			{
				signLabel.text = string.Empty;
			}
		} else
		{
			this.text.text = value.ToString("N0");
			if (signLabel != null)
			{
				// Zero shows a plus sign.
				signLabel.text = value >= 0 ? "+" : "-";
			}
		}
	}
}
