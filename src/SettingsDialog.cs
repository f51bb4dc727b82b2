using UnityEngine;
using UnityEngine.SceneManagement;

public class SettingsDialog : MonoBehaviour {
	public void clearProgress()
	{
		// Starts a new save, so reloading the level select rebuilds its state from nothing.
		Data.data().resetEverything();
		SceneManager.LoadScene("Level select");
	}

	public void gainCoins()
	{
		Data.data().changeCoins(1000);
		SceneManager.LoadScene("Level select");
	}

	public void freeGift()
	{
		SceneManager.LoadScene("Gift");
	}

	public void closeSettings()
	{
		GetComponent<Fade>().perform(0.0f, true);
	}

	public void intro()
	{
		SceneManager.LoadScene("Intro");
	}
}
