/*
 * Drives the lead vehicle of a chain of wagons along the TrackPoint chain and handles its station
 * stops. connectToRail finds a starting point and a direction and passes them to the Wagon base
 * through Init. Each Update counts down a start delay, advances the station pause state, eases
 * calculatedSpeed toward speed or zero in fixed 0.02 second ticks, moves, and fades the motor
 * sound. Touching a station's trigger cube sets stationPause to 100. As the pause falls past fixed
 * thresholds, people are unloaded and loaded, with separate rules for evil and competitor trains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Train : Wagon {
	[Header("Train properties")]
	public bool stopped = true;
	/// <summary>
	/// Target distance per 0.02 second tick, which calculatedSpeed eases toward.
	/// </summary>
	public float speed = 0.1f;

	private bool visible = true;
	public bool userControl = true;

	static readonly string atStationCubeTag = "At station cube";

	[HideInInspector]
	public float calculatedSpeed;
	[HideInInspector]
	public Station station;
	[HideInInspector]
	public float stationPause;
	public float startsAfter;

	[SerializeField]
	private TrainEvent startEvent;

	//
	// Evil train
	// 
	private float volume;
	private Station stationAt;
	private float startEmission;
	/// <summary>
	/// Keeps userControl while startsAfter switches control off, and is restored when the delay
	/// ends.
	/// </summary>
	private bool shouldReturnToUserControl;

	[SerializeField]
	public bool evilTrain;
	[SerializeField]
	private ParticleSystem evilSmoke;
	[SerializeField]
	private AudioSource evilLaugh;
	[SerializeField]
	private AudioSource evilPoof;

	//
	// Competitor train
	//
	[SerializeField]
	public bool competitorTrain;





	public FloatingUI controlIndicator;


	public int hideTrainControlsInside;

	public bool paused;

	/// <summary>
	/// Built anew on each read by following the wagon links, with the train first and its last
	/// wagon at the end.
	/// </summary>
	public List<Wagon> wagons {
		get {
			var all = new List<Wagon>();
			all.Add(this);
			for(Wagon nextWagon = this.wagon; nextWagon != null; nextWagon = nextWagon.wagon) { 
				all.Add(nextWagon);
			}
			return all;
		}
	}

	// Use this for initialization
	public virtual void Start() {
		// A train with a parent returns early here and in Update.
		if (parent != null) {
			return;
		}

		if (motorSound != null) {
			motorSound.volume = 0;
			motorSound.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		}
		setBrakeParticles(false);

		if (startsAfter > 0) {
			// Control is held back until the countdown in Update runs out.
			shouldReturnToUserControl = userControl;
			userControl = false;
		}
	}

	public virtual void connectToRail(TrackPoint point) {
		this.toPoint = point;
		connectToRail(PlayMode.levelEditor);
	}

	public virtual void connectToRail(PlayMode mode = PlayMode.classic) {
		if (toPoint == null) { 
			toPoint = nearestTrackPoint(mode);
		}

		if (fromPoint == null) { 
			var previousPoint = toPoint.previous;
			var nextPoint = toPoint.next;

			// At a chain end, the only neighbour becomes the point behind. Otherwise the neighbour
			// nearer a point 1000 units ahead is the side being driven toward, so the other
			// neighbour becomes fromPoint and the train keeps facing the way it was placed.
			if (previousPoint == null) { 
				fromPoint = nextPoint;
			} else if (nextPoint == null) { 
				fromPoint = previousPoint;
			} else { 
				// Actually find the nearest point:
				var futurePointOnTrack = transform.position + transform.forward * 1000;

				var distanceToPrevious = Vector3.Distance(futurePointOnTrack, previousPoint.transform.position);
				var distanceToNext = Vector3.Distance(futurePointOnTrack, nextPoint.transform.position);
				if (distanceToPrevious < distanceToNext) {
					fromPoint = nextPoint;
				} else { 
					fromPoint = previousPoint;
				}
			}
		}

		// Init is skipped when toPoint has no neighbours, and initIfNeeded in Update retries using
		// toPoint.previous.
		if(fromPoint != null) Init(toPoint, fromPoint, length);
	}

	public virtual TrackPoint nearestTrackPoint(PlayMode mode = PlayMode.classic) {
		var rail = nearestTrackPiece(mode);

		return nearestPointOnTrack(rail, mode);
	}

	public TrackPoint nearestPointOnTrack(TrackPiece rail, PlayMode mode = PlayMode.classic) {
		// Classic mode always starts at the piece's first point. Other modes use the point nearest
		// the train.
		if (mode == PlayMode.classic) { 
			return rail.GetComponent<TrackPiece>().startPoint;
		} else { 
			var points = rail.GetComponentsInChildren<TrackPoint>();	
			return points.OrderBy(p => {
				return Vector3.Distance(
					transform.position, 
					p.transform.position
				);
			}).First();
		}
	}

	// Get connected to the nearest rail.
	public TrackPiece nearestTrackPiece(PlayMode mode = PlayMode.classic) {
		GameObject[] rails = GameObject.FindGameObjectsWithTag("Rail");

		float? distance = null;
		GameObject railWithDistance = null;
		for (var i = 0; i < rails.Length; i++) {
			var rail = rails[i];

			// In classic mode, pieces whose names are not in the allowed list are ignored.
			if (mode == PlayMode.classic && !shouldConnectToTrackName(rail.name)) continue;

			float dist = Vector3.Distance(transform.position, rail.transform.position);
			if(distance == null || dist < distance) { 
				distance = dist;
				railWithDistance = rail;
			}
		}

		if (railWithDistance == null) return null;

		return railWithDistance.GetComponent<TrackPiece>();
	}

	private bool shouldConnectToTrackName(string name) {
		// Removes a trailing suffix and the space before it, so 'Track turn (3)' becomes 'Track
		// turn'.
		if (name.EndsWith(")")) {
			// Strip off `(123)` and possibly. 
			name = name.Substring(0, name.IndexOf("(") - 1);
		}

		string[] names = {
			"2x Climb Straight",
			"Climb straight 2x",
			"Monorail straight x1",
			"Monorail straight x2",
			"Monorail straight x3",
			"Mono rail straight x3",
			"Mono rail turn",
			"Moon track straight x1", 
			"Moon track straight x2", 
			"Moon track turn", 
			"Track rocket", 
			"Track sidetrack", 
			"Track straight x1", 
			"Track straight x2", 
			"Track straight x3",
			"Track turn",
			"Track turn elevated"
		};

		for(var idx = 0; idx < names.Length; idx++) {
			if (names[idx] == name) return true;
		}
		return false;
	}

	[ExecuteInEditMode]
	void OnDrawGizmos() {
		var nearestTrackPiece = this.nearestTrackPiece(PlayMode.classic);
		if (nearestTrackPiece == null) return;

		Gizmos.color = Color.blue;
		Gizmos.DrawLine(transform.position + new Vector3(0, 0.2f, 0), nearestTrackPiece.transform.position + new Vector3(0, 0.2f, 0));
	}

	// Grab sound from mesh object.
	private AudioSource hornSound {
		get {
			return mesh.GetComponent<AudioSource>();
		}
	}

	public void ToggleStop() {
		stopped = !stopped;

		setBrakeLights(stopped);

		hornSound.Play();

		startEvent.Invoke(this);
	}

	public void startRunning() {
		stopped = false;
	}

	void OnBecameVisible() {
		visible = true;
	}

	void OnBecameInvisible() {
		visible = false;
	}

	public virtual void Update() {
		bool hasParent = parent != null;
		if (paused || hasParent) { 
			setBrakeParticles(false);

			if (motorSound != null) motorSound.volume = 0;

			return;
		}

		if (startsAfter > 0) {
			startsAfter -= Time.deltaTime;
			if (startsAfter <= 0) {
				stopped = false;
				userControl = shouldReturnToUserControl;
			}
		}

		initIfNeeded();

		updateStationPause();
		
		updateMovement();

		updateMotorVolume();
	}

	private void initIfNeeded() {
		if (fromPoint == null) {
			fromPoint = toPoint.previous;
			Init(toPoint, fromPoint, progress);
		}
	}

	private enum StationState {
		none,
		braking,
		unloading,
		loading,
	}

	private float timePassed;

	StationState stationState;

	void updateStationPause() {
		if (stationPause > 0) {
			// Counts down in 0.02 second ticks, so the pause of 100 set in atStation lasts about
			// two seconds.
			stationPause -= Time.deltaTime / 0.02f;

			if (evilTrain) {
				updateStationPauseEvilTrain();
			} else if (competitorTrain) {
				updateStationPauseCompetitorTrain();
			} else {
				updateStationPauseNormalTrain();
			}
		} else {
			stationState = StationState.none;
		}
	}

	private void updateStationPauseEvilTrain() {
		// Runs once, on the first frame below 50: people are taken and smoke is emitted now and
		// again at 0.1 and 0.2 seconds.
		if (stationPause < 50 && stationState != StationState.loading) {
			stationState = StationState.loading;
			station.stealPeople(transform.position, 20);

			evilLaugh.pitch = UnityEngine.Random.Range(0.9f, 1.1f);

			evilSmoke.Emit(UnityEngine.Random.Range(5, 10));
			evilPoof.Play();

			Dispatch.after(this, 0.1f, () => {
				evilSmoke.Emit(UnityEngine.Random.Range(5, 10));
			});
			Dispatch.after(this, 0.2f, () => {
				evilSmoke.Emit(UnityEngine.Random.Range(5, 10));
			});
		}
	}

	private void updateStationPauseCompetitorTrain() {
		if (stationPause < 85 && stationState == StationState.braking) {
			// A competitor whose first entry in wagons, itself, has no type passes through
			// unloading before loading. Otherwise it goes straight to loading. No people are
			// moved.
			if (wagons.First().type == null) {
				stationState = StationState.unloading;
			} else {
				stationState = StationState.loading;
			}
		}

		if (stationPause < 50 && stationState == StationState.unloading) {
			stationState = StationState.loading;
		}
	}

	private void updateStationPauseNormalTrain() {
		// As the pause falls from 100, people get off below 85 and get on below 50, each once
		// because of the state checks.
		if (stationPause < 85 && stationState == StationState.braking) {
			stationState = StationState.unloading;
			station.UnloadPeople(wagons);
		}

		if (stationPause < 50 && stationState == StationState.unloading) {
			stationState = StationState.loading;
			station.MovePeople(this);
		}

		// A stopped train keeps the pause from running out: it adds 5 ticks whenever the pause
		// drops below 5, moving people again each time.
		if (stationPause < 5 && stopped) {
			stationPause += 5; // Restart normal stop thingy.
			station.MovePeople(this);
		}
	}

	private void updateMovement() {
		// Handle speed changes.
		timePassed += Time.deltaTime / 0.02f;
		while (timePassed > 1) {
			timePassed--;

			var shouldStop = stopped || stationPause > 0;
			if (shouldStop && calculatedSpeed > 0) {
				// Each tick removes a tenth of the speed plus 0.001, so 0.1 drops to 0.089.
				// Acceleration adds 0.005 per tick, so reaching 0.1 from zero takes 20 ticks.
				calculatedSpeed -= (calculatedSpeed / 10 + 0.001f);
				setBrakeParticles(true);
			} else if(!shouldStop && calculatedSpeed < speed) {
				calculatedSpeed += 0.005f;
			} else { // no change!
				// Reached once speed has passed its target or fallen to zero, and it snaps to
				// exactly 0 or speed.
				calculatedSpeed = shouldStop ? 0 : speed;
				setBrakeParticles(false);
			}
		}

		// Distance is scaled by the frame time in ticks, so movement per second does not depend on
		// frame rate.
		move(calculatedSpeed * (Time.deltaTime / 0.02f));
	}

	private void updateMotorVolume() {
		GameObject meshObject = mesh;
		if (motorSound && meshObject != null) {
			var position = Camera.main.WorldToScreenPoint(transform.position);
			// Counts as on screen only inside the camera's pixel rectangle and while higher than
			// -1.
			bool onScreen = position.x > 0 && position.x < Camera.main.pixelWidth && position.y > 0 && position.y < Camera.main.pixelHeight && transform.position.y > -1;

			if (onScreen) {
				// Volume is four times the speed, kept between 0.1 and 1, so speed 0.1 gives 0.4.
				volume = Mathf.Clamp(calculatedSpeed * 4, 0.1f, 1);
			} else {
				volume = 0f;
			}

			// Moves 0.02 up or 0.01 down per frame and snaps once within 0.02 of the target.
			if (Mathf.Abs(motorSound.volume - volume) < 0.02f) {
				motorSound.volume = volume; // At end of fade.
			} else if (motorSound.volume < volume) {
				motorSound.volume += 0.02f; // Fade in.
			} else { 
				motorSound.volume -= 0.01f; // Fade out, slightly slower.
			}
		}
	}

	private void atStation(Station station) {
		// The pause state is set on the train from getTrain, while stationAt is set on this
		// object.
		var train = getTrain();
		train.station = station;
		train.stationPause = 100;
		train.stopped = false;
		train.stationState = StationState.braking;

		stationAt = station;

		if (evilTrain) { 
			evilLaugh.Play();
		}
	}

	public void OnTriggerStay(Collider other) {
		// Only a moving train with no pause running, within 0.6 units of the cube, can stop.
		// stationAt blocks a second stop at the same station until the cube is left.
		if (other.gameObject.CompareTag(atStationCubeTag) && !stopped && stationPause <= 0 && Vector3.Distance(transform.position, other.transform.position) < 0.6f) {
			var station = other.gameObject.transform.parent.GetComponent<Station>();
			if (station != stationAt) {
				atStation(station);
			}
		}
	}

	public void OnTriggerExit(Collider other) {
		if (other.gameObject.CompareTag(atStationCubeTag)) {
			// Clearing stationAt lets the next visit to that station stop again.
			stationAt = null;
		} else { 
			base.OnTriggerEnter(other);
		}
	}

	public void setUserControlEnabled(bool enabled) {
		userControl = enabled;
	}
}
