/*
 * Drives the in-game UI by switching among the intro, pause, game-over and win screens, forwarding
 * stat values to labels, and turning button presses into UnityEvents. showScreen disables each
 * other active screen, enables the requested one, sets the music volume and returns a fresh id.
 * The intro routine uses that id to tell whether it is still current. The win and game-over
 * routines use fixed waits to sequence their screens. The coin total shown on a win is the start
 * total plus the coins gained, both stored earlier by setTotalCoins and setCoinsGained.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public sealed class GameCanvas : MonoBehaviour
{

	public AudioHandler audioHandler;

	[Serializable]
	public enum Screen
	{
		intro,
		pause,
		gameOver,
		win
	}

	[SerializeField] Fade screenFade;
	[SerializeField] Fade darkener;

	[SerializeField] GameObject pauseButton;

	[Header("Stats")]

	[SerializeField] NumberLabel coinsGained;
	[SerializeField] NumberLabel coinsTotal;
	[SerializeField] NumberLabel passengersTransported;
	[SerializeField] NumberLabel passengersTotal;
	[SerializeField] NumberLabel timeLeft;
	[SerializeField] ClockParent clock;
	[SerializeField] StatsPanel stats;

	[Header("Screens")]

	[SerializeField] GameIntroScreen introScreen;
	[SerializeField] GamePauseScreen pauseScreen;
	[SerializeField] GameOverScreen gameOverScreen;
	[SerializeField] GameWinScreen winScreen;

	[Header("Events")]
	public UnityEngine.Events.UnityEvent didPause = new UnityEngine.Events.UnityEvent ();
	public UnityEngine.Events.UnityEvent didContinue = new UnityEngine.Events.UnityEvent ();
	public UnityEngine.Events.UnityEvent didRetry = new UnityEngine.Events.UnityEvent ();
	public UnityEngine.Events.UnityEvent didReturn = new UnityEngine.Events.UnityEvent ();


	#region Private Properties

	int timeLimit;

	int initialCoins;
	int gainedCoins;

	/// <summary>
	/// Increases on every showScreen call, so a routine can tell whether another screen was shown
	/// after it started.
	/// </summary>
	int currentScreenId;
	#endregion

	#region Interface

	public void showIntro ()
	{
		StartCoroutine (introRoutine ());
	}

	public IEnumerator introRoutine ()
	{
		int screen = showScreen (GameCanvas.Screen.intro);

		introScreen.appear ();
		yield return new WaitForSeconds (2);

		// The intro is hidden after two seconds only if no other showScreen call came in between;
		// e.g. if pause was shown meanwhile, the id has moved on and pause stays.
		if (currentScreenId == screen)
		{
			showScreen (null);
		}
	}

	/// <summary>
	/// Passing null hides every screen: null compares unequal to each value, so every active screen
	/// is disabled and none is enabled.
	/// </summary>
	public int showScreen (Screen? screen)
	{
		if (screen != Screen.intro && introScreen.gameObject.activeSelf)
		{
			introScreen.disable ();
		}

		if (screen != Screen.pause && pauseScreen.gameObject.activeSelf)
		{
			pauseScreen.disable ();
		}

		if (screen != Screen.gameOver && gameOverScreen.gameObject.activeSelf)
		{
			gameOverScreen.disable ();
		}

		if (screen != Screen.win && winScreen.gameObject.activeSelf)
		{
			winScreen.disable ();
		}

		if (screen == Screen.intro)
		{
			introScreen.gameObject.SetActive (true);
		}

		if (screen == Screen.pause)
		{
			pauseScreen.gameObject.SetActive (true);
		}

		if (screen == Screen.gameOver)
		{
			gameOverScreen.gameObject.SetActive (true);
		}

		if (screen == Screen.win)
		{
			winScreen.gameObject.SetActive (true);
		}

		// Music is set to half volume for the pause screen and to full volume for any other screen
		// or null.
		audioHandler.musicVolume.setVolume (screen == Screen.pause ? 0.5f : 1.0f, 0.4f);

		return (currentScreenId += 1);
	}

	public void togglePaused ()
	{
		// The current paused state is read from whether the pause screen object is active.
		setPaused (! pauseScreen.gameObject.activeSelf);
	}

	public void setPaused (bool paused)
	{
		showScreen (paused ? Screen.pause : (Screen?) null); // Explicit cast needed for the ternary to compile.
	}

	public void showWin (Rating rating)
	{
		StartCoroutine (winRoutine (rating));
	}

	public IEnumerator winRoutine (Rating rating)
	{
		// The pause button is hidden before the win screen appears one second later.
		pauseButton.SetActive (false);
		yield return new WaitForSeconds (1);

		showScreen (Screen.win);

		yield return new WaitForSeconds (1.5f);

		yield return winScreen.animateHatsRoutine (rating, clock);
		yield return new WaitForSeconds (0.5f);

		// After the hats animation, the total counts up to the initial plus the gained coins while
		// the gained label counts down to 0; e.g. 200 and 30 end at 230 and 0.
		coinsTotal.setValueAnimated (initialCoins + gainedCoins, 1);
		coinsGained.setValueAnimated (0, 1);
	}

	public void showGameOver (bool showTimeUp)
	{
		StartCoroutine (gameOverRoutine (showTimeUp));
	}

	public IEnumerator gameOverRoutine (bool showTimeUp)
	{
		pauseButton.SetActive (false);
		yield return new WaitForSeconds (1);

		showScreen (Screen.gameOver);

		gameOverScreen.showTimeUpLabel (showTimeUp);
	}

	public void setLevelName (string nameKey)
	{
		string name = nameKey.localized (nameKey);

		introScreen.setLevelName (name);
		pauseScreen.setLevelName (name);
	}

	public void fadeOut ()
	{
		darkener.fadeOut ();
		screenFade.fadeOut ();

		audioHandler.musicVolume.setVolume (0f, 0.5f);
		audioHandler.ambienceVolume.setVolume (0f, 0.5f);
	}

	public void setHatTheme (HatTheme hatTheme)
	{
		winScreen.hats = hatTheme;
	}

	public void setTimeLeft (int time)
	{
		// Uses the stored limit, which stays 0 until setTimeLimit has run.
		stats.setTimeLeft (time, timeLimit);
	}

	public void setTimeLimit (int limit)
	{
		timeLimit = limit;
		stats.setTimeLimit (limit);
	}

	public void setTotalCoins (int coins)
	{
		// Kept so that winRoutine can compute the final total.
		initialCoins = coins;
		coinsTotal.setValue (coins);
	}

	public void setCoinsGained (int coins, bool animated)
	{
		gainedCoins = coins;
		coinsGained.setValue (coins, animated);
	}

	public void setPassengerTarget (int passengers)
	{
		passengersTotal.setValue (passengers);
	}

	public void setPassengers (int passengers, bool animated)
	{
		passengersTransported.setValue (passengers, animated);
	}
	#endregion

	#region Button handlers

	/// <summary>
	/// Button handlers only raise events; any reaction is left to the listeners.
	/// </summary>
	public void onPause ()
	{
		didPause.Invoke();
	}

	public void onContinue ()
	{
		didContinue.Invoke();
	}

	public void onRetry ()
	{
		didRetry.Invoke ();
	}

	public void onReturn ()
	{
		didReturn.Invoke ();
	}
	#endregion

}
