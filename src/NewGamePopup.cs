/*
 * Stores the answer to a sign-up popup in the newgamesignedup preference, then pops the popup out
 * through its Pop component.
 */
using UnityEngine;

public sealed class NewGamePopup : MonoBehaviour
{
	public void surePressed()
	{
		PlayerPrefs.SetInt("newgamesignedup", 2);
		dismiss ();
	}

	public void noThanksPressed()
	{
		var attempts = PlayerPrefs.GetInt("newgamesignedup", 0);
		// A missing key reads as 0, so the first decline stores 1.
		PlayerPrefs.SetInt("newgamesignedup", attempts + 1);
		dismiss();
	}

	public void dismiss()
	{
		GetComponent<Pop> ().perform (inverse: true);
	}

	public static bool shouldDisplay()
	{
		return false;
	}
}
