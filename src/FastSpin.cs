/*
 * Rotates the object every frame about one chosen local axis and scales it with that speed.
 * startSpinning records a time. For the next two seconds the speed follows the curve times 50 and
 * never drops below sleepVelocity. Outside that window it stays at sleepVelocity.
 */
using UnityEngine;

public class FastSpin : MonoBehaviour {

	[SerializeField] AnimationCurve curve;
	[SerializeField] float sleepVelocity;
	[SerializeField] Axis axis;
	[SerializeField] float scaleMultiplier = 0.01f;

	float? spinStartTime;
	float duration = 2;
	float speed = 50;
	Vector3 initialScale;

	#region Unity lifecycle

	void Start ()
	{
		initialScale = this.transform.localScale;
	}


	#endregion

	#region Local methods

	[ContextMenu ("Start spinning")]
	public void startSpinning()
	{
		spinStartTime = Time.timeSinceLevelLoad;
	}

	void Update()
	{
		float velocity = currentVelocity();
		this.transform.localEulerAngles += new Vector3 (axis == Axis.x ? velocity : 0, axis == Axis.y ? velocity : 0, axis == Axis.z ? velocity : 0);

		// The scale factor is clamped to between 1 and 2 times the start scale; e.g. velocity 150
		// with multiplier 0.01 gives 1.5.
		this.transform.localScale = initialScale * Mathf.Clamp (scaleMultiplier * velocity, 1.0f, 2.0f);
	}

	float currentVelocity()
	{
		if (spinStartTime == null)
		{
			return sleepVelocity;
		}

		float startTime = (float) spinStartTime;

		if (startTime + duration < Time.timeSinceLevelLoad)
		{
			return sleepVelocity;
		}

		// Elapsed time is normalized to 0–1 over the duration before sampling the curve.
		float time = (Time.timeSinceLevelLoad - startTime) / duration;
		time = Mathf.Clamp (time, 0, 1);

		float ampli = curve.Evaluate(time) * speed;

		return Mathf.Max (ampli, sleepVelocity);
	}
	#endregion

	enum Axis
	{
		x,
		y,
		z
	}
}
