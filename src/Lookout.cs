/*
 * Tracks cars inside this trigger volume. A car is added on entry only if it is not stopped and
 * not already listed, and it is removed on exit. A car that enters while stopped is not added
 * later even if it starts moving inside.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lookout : MonoBehaviour
{
	public List<Car> objectsInside = new List<Car>();



	private void OnTriggerEnter(Collider other)
	{
		Car car = other.gameObject.GetComponent<Car>();
		if (car != null && !car.stopped && !objectsInside.Contains(car))
		{
			objectsInside.Add(car); //Add the car
		}
	}

	private void OnTriggerExit(Collider other)
	{
		Car car = other.gameObject.GetComponent<Car>();
		if (car != null && objectsInside.Contains(car))
		{
			objectsInside.Remove(car); //Remove the car
		}
	}
}
