/*
 * Holds a depot train's display data and selection state; selecting it plays the horn and drives
 * TrainSelect, and driveAway drives TrainAppear.
 */
using UnityEngine;

[RequireComponent(typeof(TrainAppear))]
[RequireComponent(typeof(TrainSelect))]
public class DepotTrain : MonoBehaviour
{
	private TrainSelect select;
	private TrainAppear appear;
	public AudioSource horn;
	public string id;
	public Sprite countryFlag;
	public string title;
	public string country;
	public string year;
	private bool _selected = false;
	public bool selected
	{
		get {
			return _selected;
		}
	}
	
	void Start ()
	{
		select = GetComponent<TrainSelect> ();
		appear = GetComponent<TrainAppear> ();
		// Replaces any horn assigned in the inspector with the AudioSource on this object.
		horn = GetComponent<AudioSource> ();
	}

	public void setSelected (bool selected, bool playHornAlways)
	{
		// When the state is unchanged, TrainSelect is not called again, and the horn replays only
		// for a repeated selection with playHornAlways.
		if (_selected == selected) {
			if (selected) {
				if (playHornAlways) {
					horn.Play ();
				}
			}
			return;
		}
		_selected = selected;
		select.perform (!selected);
		if (selected) {
			horn.Play ();
		}
	}

	public void driveAway()
	{
		appear.delay = 0;
		appear.distance *= 4;
		appear.perform(true);
	}
}
