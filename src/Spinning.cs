/*
 * Rotates by speed degrees per 1/60 second about axis; the defaults give 6 degrees per second
 * about z.
 */
using UnityEngine;

public class Spinning : MonoBehaviour {

	[SerializeField]
	private float speed = 0.1f;

	[SerializeField]
	private Vector3 axis = new Vector3(0, 0, 1);

	private void Update() {
		transform.Rotate(axis * speed * Time.deltaTime * 60f);
	}
}
