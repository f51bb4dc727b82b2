/*
 * Shows a world's trophy in bronze, silver or gold, and hides it while the world is not completed.
 * The last rating is stored, so show() without arguments restores it, and animateRoutine climbs
 * one rating at a time with a pop and a matching sound.
 */
using System;
using System.Collections;
using UnityEngine;

public sealed class LevelSelectTrophy : MonoBehaviour {
	[SerializeField] private MeshRenderer trophy;
	[SerializeField] private Pop pop;
	[SerializeField] private AudioSource audioSource;

	[Header("Sounds")]
	[SerializeField] private AudioClip bronzeSound;
	[SerializeField] private AudioClip silverSound;
	[SerializeField] private AudioClip goldSound;

	[Header("Materials")]
	[SerializeField] private Material bronzeMaterial;
	[SerializeField] private Material silverMaterial;
	[SerializeField] private Material goldMaterial;

	// State
	private Rating rating;

	/// <summary>
	/// Starts hidden until a rating is supplied.
	/// </summary>
	private void Awake() {
		show(Rating.notCompleted);
	}

	public void show(Rating? rating = null, bool animated = false, float delay = 0f) {
		if(rating != null) this.rating = rating.Value;
		trophy.gameObject.SetActive(this.rating != Rating.notCompleted);
		trophy.sharedMaterial = materialForRating(this.rating);

		// Animation
		if(animated) pop.perform(delay);
	}

	public void hide() {
		trophy.gameObject.SetActive(false);
	}

	public void animate(Rating from, Rating to) {
		StartCoroutine(animateRoutine(from, to));
	}

	public IEnumerator animateRoutine(Rating from, Rating to) {
		show(from);
		// Steps up one rating at a time: from oneStar to threeStars it waits 0.5 s before silver,
		// waits 0.5 s again before gold, then waits 1 s at the end.
		for(var i = from + 1; i <= to; i++) {
			yield return new WaitForSeconds(0.5f);
			show(i);
			pop.perform();
			// Reads the field that show(i) just set, so the sound matches the current step.
			audioSource.clip = audioClipForRating(rating);
			audioSource.Play();
		}
		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// Rating values outside the four known cases throw.
	/// </summary>
	private Material materialForRating(Rating rating) {
		switch(rating) {
			case Rating.notCompleted:
				return null;
			case Rating.oneStar:
				return bronzeMaterial;
			case Rating.twoStars:
				return silverMaterial;
			case Rating.threeStars:
				return goldMaterial;
			default:
				throw new Exception("Unknown rating");
		}
	}

	private AudioClip audioClipForRating(Rating rating) {
		switch(rating) {
			case Rating.notCompleted:
				return null;
			case Rating.oneStar:
				return bronzeSound;
			case Rating.twoStars:
				return silverSound;
			case Rating.threeStars:
				return goldSound;
			default:
				throw new Exception("Unknown rating");
		}
	}
}
