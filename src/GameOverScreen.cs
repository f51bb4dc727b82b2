/*
 * Game-over overlay. Enabling it force-fades the darkener in and fades the panel in. disable runs
 * the back button's Pop in reverse and fades both overlays out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public sealed class GameOverScreen : MonoBehaviour {

	[SerializeField] Fade fade;
	[SerializeField] Fade darkener;

	[SerializeField] Pop backButton;

	[SerializeField] GameObject timeUpLabel;


	////
	// UNITY LIFECYCLE
	////

	void OnEnable () {
		// force restarts the darkener even when its alpha already reads 1.
		darkener.perform (0, false, true);
		fade.fadeIn ();
	}


	////
	// INTERFACE
	////

	public void showTimeUpLabel (bool show)  {
		timeUpLabel.SetActive (show);
	}

	public void disable () {
		if (! gameObject.activeSelf) {
			return;
		}

		backButton.perform (0, true);
		darkener.fadeOut ();
		fade.fadeOut ();
	}



}
