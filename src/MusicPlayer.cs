/*
 * Replaces the looping music on the attached AudioSource with a one-shot win or defeat clip. It
 * can also fade the volume down over 60 frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
	public AudioClip winSound;
	public AudioClip defeatSound;

	public void didEnd(bool win)
	{
		var audio = GetComponent<AudioSource>();
		audio.Stop();
		audio.loop = false;
		audio.clip = win ? winSound :defeatSound;

		audio.Play();
	}

	public void fadeOut()
	{
		StartCoroutine(fadeOutRoutine());
	}

	private IEnumerator fadeOutRoutine()
	{
		var audioSource = GetComponent<AudioSource> ();
		var startVolume = audioSource.volume;

		for (int i = 0; i < 60; i++)
		{
			// Linear ramp: step i sets startVolume times (60 - i)/60, so the last step leaves one
			// sixtieth of the starting volume.
			audioSource.volume = startVolume / 60f * (60 - i);
			yield return new WaitForEndOfFrame ();
		}
	}
}
