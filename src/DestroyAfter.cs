/*
 * Destroys its own GameObject duration seconds after Start, timed with scaled time through
 * WaitForSeconds.
 */
using System.Collections;
using UnityEngine;

public class DestroyAfter : MonoBehaviour
{
	public float duration = 1f;

	void Start()
	{
		StartCoroutine(destroyAfter(duration));
	}

	IEnumerator destroyAfter (float duration)
	{
		yield return new WaitForSeconds(duration);
		Destroy(gameObject);
	}
}
