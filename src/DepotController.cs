/*
 * Runs the train depot scene. Start connects the tracks, sets up the main camera, refreshes which
 * trains are unlocked and, after a short delay, selects the train saved in Preferences.skin.
 * updateTrains sets each track's unlocked flag and links the unlocked tracks for gamepad
 * navigation. selectTrain is the one place where selection changes; it is called directly and also
 * through DepotTrack.OnSelect when the EventSystem selection moves. done sends the selected train
 * away, fades out and loads the level select scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DepotController : MonoBehaviour
{
	[SerializeField]
	private DepotTrack[] tracks;
	[SerializeField]
	private DepotTrainInfo trainInfo;
	[SerializeField]
	private Fade fadeout;
	[SerializeField]
	private TrainsController trainsController;
	[SerializeField]
	private OutlineEffect selectionEffect;
	[SerializeField]
	private HQIntroCamera cameraAnimation;
	[SerializeField]
	private GameObject gamepadButton;

	
	/// <summary>
	/// Last joystick state seen by CheckForControllers, so each connect or disconnect is acted on
	/// once per change.
	/// </summary>
	private bool connected = false;

	void Start()
	{
		Analyse.openedDepot();
		gameObject.AddComponent<TracksManager>().connectAllTracks(PlayMode.classic);
		Camera.main.GetComponent<CameraHandler>().closeness = 2.5f;
		Camera.main.GetComponent<CameraHandler>().setOverrideShadowDistance(40f);

		// selectInitial is handed to Dispatch.after with a two-second delay; if the player picks a
		// track before then, selectInitial leaves that choice alone.
		Dispatch.after(this, 2f, () => 
			{
                selectInitial();
            });
		// Runs before the delayed selection, so track.unlocked is already set when selectInitial
		// checks it.
		updateTrains();
		gameObject.AddComponent<CombineStatic>().combine(false);
	}

	public void updateTrains()
	{
		var selectables = new List<Selectable>();
		var allTrainsUnlocked = true;
		for(int i=0; i<tracks.Length; i++) {
			var track = tracks [i];
			var train = track.train;
			var unlocked = trainsController.trainById (train.id).isUnlocked ();
			track.unlocked = unlocked;
			if (!unlocked)
			{
				allTrainsUnlocked = false;
			}
			if (unlocked) {
				selectables.Add(track.GetComponent<Selectable>());
			    Data.data().steam.setAchievementForTrainUnlock(train.id);
			}
		}

		if (allTrainsUnlocked)
		{
		    Data.data().steam.setAchievementAllTrainsUnlocked();
		}

		// Sorts the unlocked tracks by world x truncated to whole units, so positions 2.3 and 2.9
		// compare as equal.
		selectables.Sort((a, b) => (int)a.transform.position.x - (int)b.transform.position.x);
	
		var count = selectables.Count;
		for (var i = 0; i < count; i ++) {
	        var navigation = new Navigation ();
	        navigation.mode = Navigation.Mode.Explicit;
	        // Right leads to the sorted neighbour with smaller x and left to the one with larger
	        // x; with tracks at x 0, 10 and 20, the middle one goes right to 0 and left to 20, and
	        // each end track lacks one direction.
	        if (i > 0) {
	            navigation.selectOnRight = selectables [i-1];
	        }
	        if (i < count - 1) {
	            navigation.selectOnLeft = selectables [i+1];
	        }
	        selectables [i].navigation = navigation;
		}
	}

	/// <summary>
	/// First track whose train reports selected, or null when none is.
	/// </summary>
	DepotTrain selectedTrain {
		get {
			foreach (var track in tracks) {
				var train = track.train;
				if(train.selected) return train;
			}
			return null;
		}
	}
	
	void selectInitial ()
	{
		if (selectedTrain == null) {
			var skin = Preferences.skin;
            // The saved skin is a track index written by selectTrain, and clamping keeps an
            // out-of-range value usable, e.g. 7 with five tracks becomes 4; if the track at that
            // index is locked, nothing is selected.
            skin = Utils.clamp(skin, 0, tracks.Length - 1);
			var track = tracks[skin];
			if (track.unlocked) {
				selectTrain (track.train, false);
			}
		}
	}
	
	public void selectTrain (DepotTrain selectedTrain, bool playHornAlways = false)
	{
		selectionEffect.target = selectedTrain == null ? null : selectedTrain.gameObject;
		for (int i = 0; i < tracks.Length; i++) {
			var train = tracks [i].train;
			var selected = train == selectedTrain;
			// Every train gets setSelected, so at most one stays selected, and the chosen one's
			// index becomes the saved skin.
			train.setSelected (selected, playHornAlways);
			if (selected) {
				Preferences.skin = i;
				Analyse.selectedTrain (train.id);
				trainInfo.setData (train.title, train.country, train.year, train.countryFlag);
				var current = EventSystem.current;
				var selectable = train.transform.parent.gameObject;
				// Selecting the track object fires DepotTrack.OnSelect, which calls selectTrain
				// again; on that second call this check is false, so the chain stops.
				if (current.currentSelectedGameObject != selectable) {
					current.SetSelectedGameObject (train.transform.parent.gameObject, new BaseEventData (current));
				}
			}
		}
		StartCoroutine (cameraAnimation.panTo(selectedTrain.transform.position));
	}

	public void done ()
	{
		// Expects a train to be selected; the scene load is scheduled one second after the fade
		// starts.
		selectedTrain.driveAway ();
		fadeOut ();
		Dispatch.after (this, 1f, () => {
			SceneManager.LoadScene ("Level select");
		});
	}

	void fadeOut ()
	{
		fadeout.gameObject.SetActive (true);
		fadeout.perform (0, false, false);
	}
	
	IEnumerator CheckForControllers()
	{
		while (true) {
			// Polled once a second; only a new connection shows the gamepad button, and a
			// disconnect just clears the flag.
			string[] controllers = Input.GetJoystickNames();
			
			if (!connected && controllers.Length > 0) {
				connected = true;
				gamepadButton.SetActive(true);
				Debug.Log("Connected");
			}
			else if (connected && controllers.Length == 0) {
				connected = false;
				Debug.Log("Disconnected");
			}
			yield return new WaitForSeconds(1f);
		}
	}

}
