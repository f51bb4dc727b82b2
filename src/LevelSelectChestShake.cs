/*
 * Each frame while enabled, sets a random local offset within ±amount per axis and a random local
 * tilt within ±10×amount degrees per axis, so 0.2 gives ±0.2 units and ±2 degrees.
 */
using UnityEngine;

public sealed class LevelSelectChestShake : MonoBehaviour
{
	public float amount = 0.2f;

	private void Update()
	{
		transform.localPosition = new Vector3(
			Random.Range(-amount, amount),
			Random.Range(-amount, amount),
			Random.Range(-amount, amount));
		transform.localEulerAngles = new Vector3(
			Random.Range(-amount, amount) * 10.0f,
			Random.Range(-amount, amount) * 10.0f,
			Random.Range(-amount, amount) * 10.0f);
	}
}
