/*
 * Plays its sound at a random pitch between 0.7 and 1.3 whenever it collides while moving faster
 * than 0.2.
 */
using UnityEngine;

public class GiftCoin : MonoBehaviour
{

	AudioSource sound;
	Rigidbody body;

	void Start ()
	{
		sound = GetComponent<AudioSource> ();
		body = GetComponent<Rigidbody> ();
	}

	void OnCollisionEnter ()
	{
		if (body.velocity.magnitude > 0.2f)
		{
			sound.pitch = Random.Range (0.7f, 1.3f);
			sound.Play ();
		}
	}
}
