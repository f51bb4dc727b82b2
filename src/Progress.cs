/*
 * Moves a bar's horizontal scale toward filled by a fixed 0.02 per frame and snaps when within one
 * step.
 */
using UnityEngine;

public class Progress : MonoBehaviour
{
	public float filled = 0f;
	private float fillSpeed = 0.02f;
	// Update is called once per frame
	void Update ()
	{
		var scale = GetComponent<RectTransform>().localScale.x;

		// Example: scale 0.5 and filled 0.51 differ by 0.01, which is below 0.02, so the scale
		// snaps to 0.51.
		if (Mathf.Abs(filled - scale) < fillSpeed) {
			scale = filled;
		} else if (filled < scale)
		{
			scale -= fillSpeed;
		} else
		{
			scale += fillSpeed;
		}

		GetComponent<RectTransform> ().localScale = new Vector3 (scale, 1, 1);
	}
}
