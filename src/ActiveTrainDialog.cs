/*
 * Stores the chosen skin index in preferences, then runs this dialog's Fade.
 */
using UnityEngine;

public class ActiveTrainDialog: MonoBehaviour
{
	public void selectSkin(int index)
	{
		Preferences.skin = index;
		this.GetComponent<Fade>().perform(0.0f, true);
	}
}
