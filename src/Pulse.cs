/*
 * Makes an object pulse by scaling it between baseScale and baseScale times (1 + amount) on a sine
 * wave. The wave starts on Start, on OnEnable or on a call to start.
 */
using UnityEngine;

[RequireComponent(typeof(Transform))]
public class Pulse : MonoBehaviour
{
	private float? startTime;

	/// <summary>
	/// Hides the inherited transform property behind a reference cached in Awake.
	/// </summary>
	private new Transform transform;

	[SerializeField] private Trigger trigger;
	[SerializeField] private float amount = 0.1f;
	[SerializeField] private Vector3 baseScale = Vector3.one;

	private enum Trigger
	{
		None,
		Start,
		OnEnable
	}

	private void Awake()
	{
		transform = GetComponent<Transform>();
	}

	private void Start()
	{
		if (trigger == Trigger.Start)
		{
			start();
		}
	}

	private void OnEnable()
	{
		if (trigger == Trigger.OnEnable)
		{
			start();
		}
	}

	private void Update()
	{
		if (startTime != null)
		{
			updateScale(startTime.Value);
		}
	}

	private void updateScale(float time)
	{
		// The sine runs at 2 radians per second and is mapped to 0..1, so one cycle takes about
		// 3.14 s. It begins at 0.5, so amount 0.1 first gives 1.05 times baseScale.
		var progress = Mathf.Sin((Time.timeSinceLevelLoad - time) * 2) / 2f + 0.5f;
		transform.localScale = baseScale * (progress * amount + 1);
	}

	public void start()
	{
		startTime = Time.timeSinceLevelLoad;
		updateScale(startTime.Value);
	}

	public void stop()
	{

	}

}
