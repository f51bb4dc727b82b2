/*
 * Shows the remaining time on a number label and a three-segment clock, colouring both white, then
 * yellow, then red as time runs low.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class StatsPanel : MonoBehaviour {
	
	[SerializeField]
	private NumberLabel timeLeft;

	[SerializeField]
	private Text secondsLabel;

	[SerializeField]
	private ClockParent clock;

	[SerializeField]
	private AudioSource timeTickingSound;

	public void setTimeLeft(int time, int timeLimit) {
		clock.timeElapsed = 1 - (float) time / timeLimit;
		timeLeft.setValue(time);
		Color color = time > 20 ? Color.white : time > 10 ? Color.yellow : Color.red;
		timeLeft.GetComponent<Text>().color = color;
		secondsLabel.color = color;

		if( time <= 10 ) {
			clock.redClock.GetComponent<Pop>().perform(0, false);
			timeTickingSound.Play();
		}
	}

	public void setTimeLimit(int limit) {

		// Segment borders sit where 20 and 10 seconds remain, matching the colour thresholds in
		// setTimeLeft; a 60 second limit gives 0.667 and 0.833.
		float start = 1.0f / limit * (limit - 20);
		float end = 1.0f / limit * (limit - 10);

		clock.greenClock.start = 0;
		clock.greenClock.end = start;

		clock.yellowClock.start = start;
		clock.yellowClock.end = end;

		clock.redClock.start = end;
		clock.redClock.end = 1;
	}
} 
