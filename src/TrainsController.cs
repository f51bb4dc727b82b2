/*
 * Holds the train catalogue and answers lookups by id and random picks among locked trains.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

public class TrainsController : MonoBehaviour
{
	public TrainInfo[] trains;

	public TrainInfo randomLockedTrain(string overrideSelection)
	{
		// A named override wins when it matches a locked train, even one that trainIsAvailable
		// would reject; an unknown or unlocked id falls through to the random pick.
		if (overrideSelection != null)
		{
			for (var i = 0; i < trains.Length; i++) {
				if (!trains [i].isUnlocked () && trains [i].id == overrideSelection) {
					return trains [i];
				}
			}
		}

		// Candidates must be locked, marked available and not one of the ids excluded below. The
		// integer Random.Range excludes its upper bound, so every index is valid; null means no
		// train qualifies.
		var lockedTrains = trains.Where (train => trainIsAvailable (train)).ToArray ();

		if (lockedTrains.Length == 0) {
			return null;
		} else {
			var index = Random.Range (0, lockedTrains.Length);
			return lockedTrains [index];
		}
	}

	private bool trainIsAvailable (TrainInfo train)
	{
		if (train.isUnlocked ()) {
			return false;
		}

		if (!train.available) {
			return false;
		}

		if (train.id == "evil") {
			return false;
		}

		if (train.id == "space") {
			return false;
		}
		
		if (train.id == "medieval") {
			return false;
		}
		
		if (train.id == "jousting") {
			return false;
		}
		
		if (train.id == "western") {
			return false;
		}
		
		if (train.id == "westghost") {
			return false;
		}
		
		return true;
	}

	public TrainInfo trainById (string id)
	{
		foreach (TrainInfo train in trains) {
			if (train.id == id) {
				return train;
			}
		}
		return null;
	}
}
