/*
 * Coroutine that swaps the main camera's outline effect for the darken effect and ramps the
 * darkening over 60 frames, up toward 0.5 or, when inverse, down from it.
 */
using System.Collections;
using UnityEngine;

public class AnimateBackgroundDarken : MonoBehaviour {
	public IEnumerator animate(GameObject target, bool inverse) {
		DarkenBackgroundEffect darken = Camera.main.GetComponent<DarkenBackgroundEffect>();
		OutlineEffect outline = Camera.main.GetComponent<OutlineEffect>();

		outline.enabled = false;
		darken.enabled = true;
		darken.target = target;

		for (int i = 0 ; i < 60 ; i++) {
			int step = inverse ? 60 - i : i;
			darken.setAmount(step / 60f * 0.5f);
			yield return new WaitForEndOfFrame();
		}

		// Only an inverse run restores the outline.
		if (inverse) {
			darken.enabled = false;
			outline.enabled = true;
		}
	}
}
