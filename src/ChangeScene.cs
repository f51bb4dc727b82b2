/*
 * Loads scenes by name, either at once or after a shader wipe drawn on a transition Image. An
 * animated exit blocks UI input through the EventSystem and fades musicVolume to zero over the
 * same 0.4 seconds. It then steps the material's _Progress each frame and loads the target scene.
 * With animateIn set, Start plays the wipe in the other direction and hides the image afterwards.
 * If no transition image is set, animated requests load immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class ChangeScene : MonoBehaviour
{
	[SerializeField]
	private Image transitionImage;

	[SerializeField]
	private AudioSourceVolume musicVolume;

	[SerializeField]
	private bool animateIn;

	void OnValidate()
	{
		if (transitionImage == null)
		{
			// In the editor, an empty reference is filled from an object named
			// ChangeSceneTransition, if one exists.
			transitionImage = GameObject.Find("ChangeSceneTransition")?.GetComponent<Image>();
		}
	}

	void Start()
	{
		if (transitionImage != null)
		{
			// The image starts hidden, and the routines show it only while a wipe runs.
			transitionImage.gameObject.SetActive(false);
		}
		if (animateIn)
		{
			animateInTransition();
		}
	}

	public void goToLevelSelect(bool animated)
	{
		if (animated)
		{
			animateTransition("Level select");
		}
		else
		{
			SceneManager.LoadScene("Level select");
		}
	}

	public void goToWorld()
	{
		SceneManager.LoadScene("World");
	}

	public void goToEditor(bool animated)
	{
		if (animated)
		{
			animateTransition("Editor");
		}
		else
		{
			SceneManager.LoadScene("Editor");
		}
	}

	public void goToSettings(bool animated)
	{
		if (animated)
		{
			animateTransition("Settings");
		}
		else
		{
			SceneManager.LoadScene("Settings");
		}
	}

	public void goToDepot(bool animated)
	{
		if (animated)
		{
			animateTransition("New depot");
		}
		else
		{
			SceneManager.LoadScene("New depot");
		}
	}

	public void goToGift()
	{
		SceneManager.LoadScene("Gift");
	}

	public void goToVisualSettings(bool animated)
	{
		if (animated)
		{
			animateTransition("Visual settings");
			return;
		}
		SceneManager.LoadScene("Visual settings");
	}

	public void goToLevel(LevelId levelId)
	{
		// The level's scene name comes from LevelId.sceneName.
		SceneManager.LoadScene(levelId.sceneName());
	}

	public void goToAbout(bool animated)
	{
		if (animated)
		{
			animateTransition("About");
		}
		else
		{
			SceneManager.LoadScene("About");
		}
	}

	public void goToIntro(bool animated)
	{
		if (animated)
		{
			animateTransition("Intro");
		}
		else
		{
			SceneManager.LoadScene("Intro");
		}
	}

	public void goToWait()
	{
		SceneManager.LoadScene("Wait");
	}

	public void reloadCurrentScene()
	{
		// Reloads by loading the active scene's name again.
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	void animateTransition(string targetScene)
	{
		if (transitionImage != null)
		{
			// Disabling the current EventSystem stops further UI input from starting another
			// change while the wipe plays.
			EventSystem.current.enabled = false;
			Material material = transitionImage.material;
			StartCoroutine(transitionRoutine(material, 0.4f, targetScene));
		}
		else
		{
			SceneManager.LoadScene(targetScene);
		}
	}

	void animateInTransition()
	{
		if (transitionImage != null)
		{
			Material material = transitionImage.material;
			StartCoroutine(transitionInRoutine(material, 0.4f));
		}
	}

	IEnumerator transitionRoutine(Material material, float duration, string targetScene)
	{
		transitionImage.gameObject.SetActive(true);
		material.SetFloat("_Direction", 1f);
		if (musicVolume != null)
		{
			musicVolume.setVolume(0f, duration);
		}
		float startTime = Time.time;
		// Progress is elapsed time over duration. It is clamped to 0..1 and mapped to -2.5..2.5,
		// so at 0.2 s of 0.4 s _Progress is 0. The loop also stops after 120 frames, which ends
		// the wipe early if 120 frames pass in under 0.4 s.
		for (int i = 0; i < 120; i++)
		{
			float progress = (Time.time - startTime) / duration;
			material.SetFloat("_Progress", (Mathf.Clamp01(progress) - 0.5f) * 5f);
			if (progress < 1f)
			{
				yield return new WaitForEndOfFrame();
				continue;
			}
			break;
		}
		material.SetFloat("_Progress", -2f);
		SceneManager.LoadScene(targetScene);
	}

	IEnumerator transitionInRoutine(Material material, float duration)
	{
		transitionImage.gameObject.SetActive(true);
		// Direction 0 plays the wipe inward, where the exit routine uses 1.
		material.SetFloat("_Direction", 0f);
		float startTime = Time.time;
		for (int i = 0; i < 120; i++)
		{
			float progress = (Time.time - startTime) / duration;
			material.SetFloat("_Progress", (Mathf.Clamp01(progress) - 0.5f) * 5f);
			if (progress < 1f)
			{
				yield return new WaitForEndOfFrame();
				continue;
			}
			break;
		}
		material.SetFloat("_Progress", -2f);
		// Hidden once the wipe finishes so the image no longer covers the scene.
		transitionImage.gameObject.SetActive(false);
	}
}
