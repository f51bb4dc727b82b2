/*
 * On start, sets the sibling CameraHandler's shadow distance override to 60.
 */
using UnityEngine;

public class OutroCamera : MonoBehaviour
{
	void Start()
	{
		GetComponent<CameraHandler>().setOverrideShadowDistance(60);
	}
}
