/*
 * Keeps path waypoint markers invisible at runtime by disabling their renderer.
 */
using UnityEngine;

public sealed class LevelSelectPathPoint : MonoBehaviour {
	private void Start() {
		// Hides white cubes
		GetComponent<Renderer>().enabled = false;
	}
}
