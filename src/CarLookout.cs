/*
 * Records cars entering this trigger in the parent Car's stops list by name and calls its
 * stopsUpdated after each change. A name is removed only when no car with that name is still
 * inside. A Wagon that has no Car component sounds the parent's horn unless the horn is already
 * playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarLookout : MonoBehaviour
{
	public List<Car> objectsInside = new List<Car>();
	void OnTriggerEnter(Collider other)
	{
		Car car = other.gameObject.GetComponent<Car>();
		// Cars already stopped are skipped on entry, so they never add a stop.
		if (car != null && !car.stopped && !objectsInside.Contains(car))
		{
			objectsInside.Add(car);
			Car myCar = transform.parent.GetComponent<Car>();
			myCar.stops.Add(car.name);
			myCar.stopsUpdated();
		}
		AudioSource hornSound = transform.parent.GetComponent<AudioSource>();
		if (car == null && other.gameObject.GetComponent<Wagon>() != null && !hornSound.isPlaying)
		{
			hornSound.Play();
		}
	}

	void OnTriggerExit(Collider other)
	{
		Car car = other.gameObject.GetComponent<Car>();
		if (car != null && objectsInside.Contains(car))
		{
			objectsInside.Remove(car);
			// The stop is cleared once no car of that name is left inside.
			if (!objectsInside.Exists(inside => inside.name == car.name))
			{
				Car myCar = transform.parent.GetComponent<Car>();
				myCar.stops.Remove(car.name);
				myCar.stopsUpdated();
			}
		}
	}
}
