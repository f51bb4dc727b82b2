/*
 * Both show methods call back immediately; the incentivised one always passes false, and initAds
 * does nothing.
 */
using System;
using UnityEngine;

public class Ad : MonoBehaviour {

	System.Action completion;
	Action<bool> boolCompletion;

	public void show(System.Action completion) {

		completion();
	}

	public void showInsentivised(System.Action<bool> completion) {
		completion(false);
	}

	public static void initAds() {

	}
}
