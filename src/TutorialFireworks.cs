/*
 * Activates each firework object in array order, 0.2 seconds apart, using a coroutine.
 */
using System.Collections;
using UnityEngine;

public sealed class TutorialFireworks : MonoBehaviour
{
	[SerializeField] private GameObject[] fireworks;

	public void showFireworks()
	{
		this.StartCoroutine(this.showFireworksRoutine());
	}

	/// <summary>
	/// Public so another coroutine can also yield on it directly.
	/// </summary>
	public IEnumerator showFireworksRoutine()
	{
		int fireworksLength = this.fireworks.Length;
		for (int i = 0; i < fireworksLength; i++)
		{
			this.fireworks[i].SetActive(true);
			yield return new WaitForSeconds(0.2f);
		}
	}
}
