/*
 * Runs a callback once after a delay. It starts a coroutine on the given MonoBehaviour that waits
 * the given scaled seconds and then invokes the action.
 */
using System;
using System.Collections;
using UnityEngine;

public class Dispatch
{
	public static void after(MonoBehaviour obj, float seconds, Action callback)
	{
		obj.StartCoroutine(afterEnumerator(seconds, callback));
	}
	static IEnumerator afterEnumerator(float seconds, Action callback)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}
}
