/*
 * Each frame has a one-in-ten-thousand chance to play a random clip, skipped while the source is
 * already playing.
 */
using UnityEngine;

public class Announcer : MonoBehaviour {

	public AudioClip[] audioClips;
	private AudioSource audioSource;

	void Start () {
		audioSource = GetComponent<AudioSource> ();
	}

	void Update () {
		if (Random.Range (0, 10000) == 1) {
			play ();
		}
	}

	private void play() {
		if (!audioSource.isPlaying) {
			audioSource.clip = audioClips [Random.Range(0, audioClips.Length)];
			audioSource.Play ();
		}
	}
}
