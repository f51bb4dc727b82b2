/*
 * Callbacks a level controller uses to decide the intro, report passenger counts and run win or
 * lose coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public interface LevelControllerDelegate
{
	bool shouldShowIntro();
	void passengersUpdated(int passengersTransported);
	IEnumerator gameWinRoutine();
	IEnumerator gameLoseRoutine();
}
