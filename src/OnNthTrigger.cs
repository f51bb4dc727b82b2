/*
 * Keeps a counter that several entry points change, and invokes its event whenever a change leaves
 * the count at or below zero.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnNthTrigger : MonoBehaviour
{
	[SerializeField] private int count;
	[SerializeField] private UnityEvent trigger;

	public void countDown()
	{
		count--;
		checkCount();
	}

	public void countUp()
	{
		count++;
		checkCount();
	}

	public void changeCount(int amount)
	{
		count += amount;
		checkCount();
	}

	public void setCount(int count)
	{
		this.count = count;
		checkCount();
	}

	private void checkCount()
	{
		// Fires on every such change, not only the first crossing. Example: count 1 followed by
		// two countDown calls fires twice.
		if (count <= 0)
		{
			trigger.Invoke();
		}
	}
}
