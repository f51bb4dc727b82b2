/*
 * Generic helpers: the index of the smallest element under a custom comparison, and an integer
 * clamp.
 */
using System;
using System.Collections.Generic;

public static class Utils
{
	/// <summary>
	/// isSmallerThan(a, b) must return true when a ranks below b. Ties keep the earlier index, so
	/// [3, 1, 1] with &lt; gives 1. An empty sequence returns 0, the same as a minimum at the first
	/// position.
	/// </summary>
	public static int minIndexWhere<T>(this IEnumerable<T> list, Func<T, T, bool> isSmallerThan)
	{
		var enumerator = list.GetEnumerator();
		if (!enumerator.MoveNext()) return 0;
		var minimum = enumerator.Current;
		var minimumIndex = 0;
		var index = 1;
		while (enumerator.MoveNext())
		{
			if (isSmallerThan(enumerator.Current, minimum))
			{
				minimum = enumerator.Current;
				minimumIndex = index;
			}
			index++;
		}
		return minimumIndex;
	}

	/// <summary>
	/// Below min gives min and above max gives max. If min &gt; max, low values still return min.
	/// </summary>
	public static int clamp(int value, int min, int max)
	{
		return value < min ? min : value > max ? max : value;
	}
}
