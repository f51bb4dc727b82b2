/*
 * Shrinks the object by 2% per frame for 180 frames, to about 2.6% of its size (0.98^180 ≈ 0.026),
 * then deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudDisappear : MonoBehaviour
{
	public void animate()
	{
		StartCoroutine(animationRoutine());
	}

	IEnumerator animationRoutine()
	{
		for (int i = 0; i < 180; i++)
		{
			base.transform.localScale *= 0.98f;
			yield return new WaitForEndOfFrame();
		}
		base.gameObject.SetActive(false);
	}
}
