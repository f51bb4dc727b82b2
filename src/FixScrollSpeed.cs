/*
 * Sets the sibling ScrollRect's scroll sensitivity to 50 once at start.
 */
using UnityEngine;
using UnityEngine.UI;


public sealed class FixScrollSpeed : MonoBehaviour {
	void Start() {
		GetComponent<ScrollRect>().scrollSensitivity = 50f;
	}
}
