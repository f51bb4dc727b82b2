/*
 * Shows the level intro. On enable it moves the stats panel to its target and fades in both
 * overlays. appear sets the same end state instantly, and disable moves the stats back and fades
 * both overlays out.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class GameIntroScreen : MonoBehaviour {

	[SerializeField] RectTransform statsTarget;
	[SerializeField] RectTransform statsOriginalPosition;

	[SerializeField] PanelMove statsMove;
	[SerializeField] Fade darkener;
	[SerializeField] Fade fade;

	[SerializeField] Text levelName;


	////
	// UNITY LIFECYCLE
	////

	void OnEnable () {
		statsMove.perform (statsTarget, 0);
		darkener.fadeIn ();
		fade.fadeIn ();
	}


	////
	// INTERFACE
	////

	public void appear () {
		statsMove.setPosition (statsTarget);
		darkener.setVisible (true);
		fade.setVisible (true);
	}

	public void disable () {
		// Returns early when inactive, so no move or fade starts on a hidden screen.
		if (! gameObject.activeSelf) {
			return;
		}

		statsMove.perform (statsOriginalPosition, 0);
		darkener.fadeOut ();
		// The darkener is set to catch raycasts while it fades out.
		darkener.GetComponent<Image> ().raycastTarget = true;
		fade.fadeOut ();
	}

	public void setLevelName (string name) {
		// An empty name shows "New level" instead; a null name throws when Length is read.
		if (name.Length > 0) {
			levelName.text = name;
		} else {
			levelName.text = "New level";
		}
	}


}
