/*
 * Plays the exit from level select. The camera is set to follow the chosen cube, and two
 * full-screen black images are stacked, one below the selected button and one above it. Over
 * duration seconds their alphas follow the two curves while every button grows and the global
 * audio volume falls. Because the selected button sits between the layers, the bottom curve can
 * darken everything but it while the top curve also covers it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelsPanelFadeout : MonoBehaviour
{
	[SerializeField] Image blackScreenPrefab;
	[SerializeField] AnimationCurve bottomFadeout;
	[SerializeField] AnimationCurve topFadeout;
	[SerializeField] float duration = 2f;



	private void Start()
	{
		blackScreenPrefab.gameObject.SetActive(false);
	}

	public void animateFadeout(LevelButton[] zoomObjects, LevelButton selectedButton, LevelSelectCube cube, CameraHandler camera)
	{
		StartCoroutine(animateFadeoutRoutine(zoomObjects, selectedButton, cube, camera));
	}

	/// <summary>
	/// Progress is measured in scaled time, so with the time scale at 0 it stays at 0. The unscaled
	/// cap then ends the loop: with duration 2, after 4 real seconds.
	/// </summary>
	public IEnumerator animateFadeoutRoutine(LevelButton[] zoomObjects, LevelButton selectedButton, LevelSelectCube cube, CameraHandler camera)
	{
		camera.following = cube.gameObject;
		camera.followSpeed = 1.5f;
		camera.followZoom = 6;
		camera.followTime = 5f;
		
		Image bottomScreen = instantiateBlackScreen();
		Image topScreen = instantiateBlackScreen();
		bottomScreen.transform.SetAsLastSibling();
		selectedButton.transform.SetAsLastSibling();
		topScreen.transform.SetAsLastSibling();

		float startTime = Time.time;
		float startUnscaledTime = Time.unscaledTime;

		// Cap as a safety bound: twice duration in real time, whatever the frame rate, so the loop
		// ends even if progress never reaches 1.
		while (Time.unscaledTime - startUnscaledTime < duration * 2) {
			float progress = Mathf.Clamp01((Time.time - startTime) / duration);

			bool finished = fadeoutUpdate(progress, zoomObjects, bottomScreen, topScreen);
			if (finished) {
				break;
			}

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// With progress 0.5, buttons are scaled 1.5 and the volume is 0.5; with progress 1, they are
	/// doubled and audio is silent. Returns true once progress reaches 1, within float slack.
	/// </summary>
	private bool fadeoutUpdate(float progress, LevelButton[] zoomObjects, Image bottomScreen, Image topScreen)
	{
		bottomScreen.color = new Color(0, 0, 0, bottomFadeout.Evaluate(progress));
		topScreen.color = new Color(0, 0, 0, topFadeout.Evaluate(progress));

		for (int i = 0; i < zoomObjects.Length; i++) {
			zoomObjects[i].transform.localScale = Vector3.one * (progress + 1);
			AudioListener.volume = 1 - progress;
		}

		return progress > 0.9999f;
	}
	
	/// <summary>
	/// Zero offsets make the rect match its anchors, and the clone starts hidden-template-free by
	/// being activated explicitly.
	/// </summary>
	private Image instantiateBlackScreen()
	{
		Image image = Instantiate(blackScreenPrefab, Vector3.zero, Quaternion.identity, transform);
		image.GetComponent<RectTransform>().offsetMax = Vector2.zero;
		image.GetComponent<RectTransform>().offsetMin = Vector2.zero;
		image.gameObject.SetActive(true);
		return image;
	}
}
