/*
 * Moves the object up 4 units per second and destroys it 5 seconds after Start.
 */
using UnityEngine;

public class Firework : MonoBehaviour {
	float startTime;

	void Start () {
		startTime = Time.timeSinceLevelLoad;
	}
	
	void Update () {
		this.transform.localPosition += Vector3.up * Time.deltaTime * 4;

		if (Time.timeSinceLevelLoad > startTime + 5)
		{
			Destroy (this.gameObject);
		}
	}
}
