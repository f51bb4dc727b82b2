using UnityEngine;
using System;

public class EagleRoar : MonoBehaviour {

	AudioSource audio;
	float lastTime;
	float rndTime;

	// Use this for initialization
	void Start () {
		audio = GetComponent<AudioSource>();

		lastTime = Time.time;
		setRndTime();
	}
	// Update is called once per frame
	void Update () {
		if (Time.time > lastTime + rndTime) {
			lastTime = Time.time;
			setRndTime ();
			audio.Play ();
		}
	}

	void setRndTime() {
		// Range with int arguments returns an int from 10 to 39, so the roar repeats every 10 to
		// 39 whole seconds.
		rndTime = UnityEngine.Random.Range (10, 40);
	}

}
