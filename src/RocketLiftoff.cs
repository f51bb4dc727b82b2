using UnityEngine;

/// <summary>
/// The rocket on the rocket world: shakes in place once started, and rises height units along the
/// curve over duration seconds once animated.
/// </summary>
public sealed class RocketLiftoff : MonoBehaviour
{
	[SerializeField] private AnimationCurve curve;
	[SerializeField] private float height = 100f;
	[SerializeField] private float duration = 5f;

	private Vector3 startPosition;
	private float shakeAmount;
	private float? startTime;

	private void Awake()
	{
		startPosition = transform.localPosition;
	}

	public void startShaking(float amount)
	{
		shakeAmount = amount;
	}

	public void animate()
	{
		startTime = Time.time;
	}

	/// <summary>
	/// Picks a new random offset every frame, like the chest shake, on top of the rise.
	/// </summary>
	private void Update()
	{
		float rise = startTime == null ? 0 : curve.Evaluate(Mathf.Clamp01((Time.time - startTime.Value) / duration)) * height;
		transform.localPosition = startPosition + new Vector3(
			Random.Range(-shakeAmount, shakeAmount),
			rise + Random.Range(-shakeAmount, shakeAmount),
			Random.Range(-shakeAmount, shakeAmount));
	}
}
