/*
 * Extension-method form of a delayed callback. It starts a coroutine on the receiver, so the
 * callback never runs if that object is deactivated or destroyed before the wait ends.
 */
using System;
using System.Collections;
using UnityEngine;

public static class ExtensionMethods
{
	public static void dispatchAfter(this MonoBehaviour obj, float seconds, Action callback)
	{
		obj.StartCoroutine(afterEnumerator(seconds, callback));
	}

	static IEnumerator afterEnumerator(float seconds, Action callback)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}
}
