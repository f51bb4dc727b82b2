/*
 * Plays the attached AudioSource when a Train enters this trigger. When onlyEvilTrain is set, only
 * trains flagged evilTrain count.
 */
using UnityEngine;

public class PlaySoundOnTrain : MonoBehaviour
{
	[SerializeField] private bool onlyEvilTrain;

	void OnTriggerEnter(Collider other)
	{
		var train = other.GetComponent<Train>();
		if (train == null)
		{
			return;
		}

		if (onlyEvilTrain && !train.evilTrain)
		{
			return;
		}

		GetComponent<AudioSource>().Play();
	}
}
