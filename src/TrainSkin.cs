/*
 * Shows one skin by activating only the child at that index and keeps that child's AudioSource for
 * playHonk.
 */
using UnityEngine;

public class TrainSkin : MonoBehaviour
{
	private AudioSource honk;

	public void setSkin(int skin)
	{
		for (int i = 0; i < this.transform.childCount; i++)
		{
			Transform child = this.transform.GetChild(i);
			child.gameObject.SetActive(skin == i);

			// An index matching no child deactivates every child and leaves the previous honk
			// source in place.
			if (skin == i)
			{
				honk = child.GetComponent<AudioSource>();
			}
		}
	}

	public void playHonk()
	{
		if (honk)
		{
			honk.Play();
		}
	}
}
