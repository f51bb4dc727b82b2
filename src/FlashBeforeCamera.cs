/*
 * Moves a given object to a fixed x position for 0.05 seconds in a coroutine, then restores its
 * earlier position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlashBeforeCamera : MonoBehaviour {

	public float newXPosition;

	private IEnumerator flashBeforeCamera (GameObject obj) {
		Vector3 oldPos = obj.transform.position;

		obj.transform.position = new Vector3 (newXPosition, oldPos.y, oldPos.z);
		yield return new WaitForSeconds (0.05f);
		// The restored position is the one read before the move.
		obj.transform.position = oldPos;
	}

	public void flashObject (GameObject obj) {
		StartCoroutine (flashBeforeCamera (obj));
	}

}
