/*
 * Pause overlay. It shows the level name. On enable it force-fades the darkener in, fades the
 * panel in and pops whichever of the back and retry buttons are active. disable runs the same
 * steps in reverse.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class GamePauseScreen : MonoBehaviour {

	[SerializeField] Text levelName;

	[SerializeField] Fade fade;
	[SerializeField] Fade darkener;

	[SerializeField] Pop backButton;
	[SerializeField] Pop retryButton;


	////
	// INTERFACE
	////

	public void setLevelName (string name) {
		levelName.text = name;
	}


	////
	// UNITY LIFECYCLE
	////

	void OnEnable () {
		darkener.perform (0, false, true);
		fade.fadeIn ();

		// Only buttons whose objects are active are popped.
		if (backButton.gameObject.activeSelf) {
			backButton.perform ();
		}

		if (retryButton.gameObject.activeSelf) {
			retryButton.perform ();
		}
	}


	////
	// INTERFACE
	////

	public void disable () {
		// Returns early when inactive, so no reverse pop or fade starts on a hidden screen.
		if (! gameObject.activeSelf) {
			return;
		}

		if (backButton.gameObject.activeSelf) {
			backButton.perform (0, true);
		}

		if (retryButton.gameObject.activeSelf) {
			retryButton.perform (0, true);
		}

		darkener.fadeOut ();
		fade.fadeOut ();
	}



}
