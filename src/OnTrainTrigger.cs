/*
 * Passes the Train of each object entering this trigger collider to an event set in the inspector.
 * TrainEvent is serializable so that it can be set there.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public sealed class TrainEvent : UnityEvent<Train> { }

public sealed class OnTrainTrigger : MonoBehaviour
{
	[SerializeField] private TrainEvent onTrigger;

	private void OnTriggerEnter(Collider other)
	{
		// Colliders without a Train are ignored.
		var train = other.gameObject.GetComponent<Train>();
		if (train != null)
		{
			onTrigger.Invoke(train);
		}
	}
}
