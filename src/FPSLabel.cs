/*
 * Counts frames and elapsed time, and twice a second writes the rounded-up average frame rate into
 * a label.
 */
using UnityEngine;
using UnityEngine.UI;


public sealed class FPSLabel : MonoBehaviour {

	float updateRate = 2f;

	int frameCount;
	float deltaTime;
	float fps;

	[SerializeField] Text label;


	void Update () {
		frameCount++;
		deltaTime += Time.deltaTime;

		if (deltaTime > 1f / updateRate) {
			fps = frameCount / deltaTime;
			label.text = "FPS: " + Mathf.CeilToInt (fps);

			frameCount = 0;
			// Subtracting one interval rather than zeroing keeps the surplus; e.g. 0.52 s elapsed
			// leaves 0.02 s toward the next update.
			deltaTime -= 1f / updateRate;
		}

	}

}
