/*
 * Fast-forwards the attached particle system by initialSteps seconds before playing, so it starts
 * mid-effect. A value of -1 picks a random whole number from 0 to 9999.
 */
using UnityEngine;

public class Presimulate : MonoBehaviour 
{
	public int initialSteps;

	void Start()
	{
		if (initialSteps == -1)
		{
			initialSteps = UnityEngine.Random.Range(0, 10000);
		}
		GetComponent<ParticleSystem>().Simulate(initialSteps);
		GetComponent<ParticleSystem>().Play();
	}
}
