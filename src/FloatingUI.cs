/*
 * Keeps a UI element over a world object by projecting the object's position to screen space every
 * LateUpdate and placing the element there.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingUI : MonoBehaviour {

	public GameObject attachedTo;


	////
	// UNITY LIFECYCLE
	////

	void LateUpdate () {
		updatePosition ();
	}


	////
	// INTERFACE
	////

	public void updatePosition () {
		if (attachedTo == null) {
			return;
		}

		Camera cam = Camera.main;

		Vector3 newPos = cam.WorldToScreenPoint (attachedTo.transform.position);

		float canvasScaleFactor = GetComponentInParent<Canvas> ().scaleFactor;

		// Screen pixels are divided by the canvas scale factor to get canvas units; e.g. pixel 800
		// at scale 2 gives 400.
		GetComponent<RectTransform> ().anchoredPosition = newPos / canvasScaleFactor;
	}

	public void attachTo (GameObject target) {
		attachedTo = target;
	}

}
