/*
 * Lets a player cycle a junction between the track pieces that meet at one of its ends.
 * initialConnect, called by TracksManager after the tracks are linked, finds the piece at
 * fromConnector and the candidate pieces at toConnector, then links the one the last arrow points
 * to. interact, or a synced partner, advances index through the candidates. Update then shows the
 * matching arrow at once but relinks the track only when insideObjects is zero. Arrows are paired
 * with candidates by the angle from fromConnector to each candidate's far end.
 */
using System.Linq;
using UnityEngine;

public class TrackSwitch : MonoBehaviour, Interactable {
	public GameObject[] arrows;

	/// <summary>
	/// Position in switchBetween of the selected branch.
	/// </summary>
	private int index;

	public bool switchInitialConnection;
	public TrackConnector fromConnector;
	public TrackConnector toConnector;

	[SerializeField]
	private UnityEngine.Events.UnityEvent triggerEvent;

	private bool needsUpdate;

	// Cached:
	private TrackConnector switchFrom;
	/// <summary>
	/// Connectors matched at toConnector, padded with nulls at the tail. switchBetweenLength counts
	/// only the leading non-null entries.
	/// </summary>
	private TrackConnector[] switchBetween;
	private int switchBetweenLength;

	public TrackSwitch keepInSync;
	/// <summary>
	/// Wagons inside the switch triggers, as counted by TrackSwichCollider. While it is above zero
	/// the track link is not changed.
	/// </summary>
	public int insideObjects;

	void Start() {
		// Makes the pairing mutual, so keepInSync only needs to be set on one of the two switches.
		if (keepInSync != null) keepInSync.keepInSync = this;
	}

	public void initialConnect() {
		var fromConnectors = fromConnector.matchingConnectors();
		// Only the first match is used as the fixed side of the junction.
		switchFrom = fromConnectors.Length == 0 ? null : fromConnectors[0];

		var toConnectors = toConnector.matchingConnectors();
		var length = toConnectors.Length;
		this.switchBetween = toConnectors;
		this.switchBetweenLength = 0; 
		for (int idx = 0; idx < length; idx++) {
			if (toConnectors[idx] == null) break;
			this.switchBetweenLength++;
		}

		// The starting branch is the candidate the last arrow points to most closely, and index is
		// moved to it so cycling continues from there.
		TrackConnector lastConnector = connectorForArrow(arrows.Last().transform);
		for (var idx = 0; idx < switchBetweenLength; idx++) {
			if (ReferenceEquals(toConnectors[idx], lastConnector)) { 
				index = idx;
				break;
			}
		}
		// Links the chosen branch now. With switchInitialConnection, index then advances one step
		// and UpdateState below relinks to that next branch.
		switchFrom.connectTo(lastConnector);

		if (switchInitialConnection) {
			performSwitch();
		}

		UpdateState();
		updateArrow();
	}

	void Update() {
		if (needsUpdate) {
			updateArrow();
			// The arrow follows each switch at once, but relinking waits until no wagon is inside,
			// with needsUpdate kept set until then.
			if (insideObjects == 0) {
				UpdateState();
				needsUpdate = false;
			}
		}
	}

	private TrackConnector nearestConnector(TrackPiece onTrack) {
		var toStart = Vector3.Distance(transform.position, onTrack.startConnector.transform.position);
		var toEnd = Vector3.Distance(transform.position, onTrack.endConnector.transform.position);

		if(toStart > toEnd) {
			return onTrack.endConnector;
		} else {
			return onTrack.startConnector;
		}
	}

    // Called when something interacts with the switch.
    public void interact(Vector3 point) {
		performSwitch();
		// The partner is advanced directly, not through interact, so it plays no sound and does
		// not forward the switch back.
		if (keepInSync != null) keepInSync.performSwitch();
		GetComponent<AudioSource>().Play();
	}

	public void performSwitch() {
		// Wraps to the first branch after the last: with three branches, index goes 0, 1, 2, 0.
		if (index == -1 || index + 1 == switchBetweenLength) {
			index = 0;
		} else { 
			index = index + 1;
		}

		needsUpdate = true;
		triggerEvent.Invoke();
	}

	private void UpdateState() {
		switchFrom.connectTo(switchBetween[index]);
	}

	private void updateArrow() {
		GameObject arrow = arrowForConnector(switchBetween[index]);
		for (var idx = 0; idx < arrows.Length; idx++) {
			// Shows only the arrow for the current branch.
			arrows[idx].GetComponent<Renderer>().enabled = (arrows[idx] == arrow);
		}
	}

	private GameObject arrowForConnector(TrackConnector connector) {
		TrackConnector otherEnd = connector.otherEnd();

		// The arrow whose direction from fromConnector is closest to the line towards the branch's
		// far end is taken as pointing down that branch.
		float bestAngle = float.MaxValue;
		int bestIndex = -1;
		for (var idx = 0; idx < arrows.Length; idx++) {
			var arrow = arrows[idx];

			float angle = Vector3.Angle(
				otherEnd.transform.position - fromConnector.transform.position, 
				arrow.transform.position - fromConnector.transform.position
			);
			if (angle < bestAngle) { 
				bestAngle = angle;
				bestIndex = idx;
			}
		}
		return arrows[bestIndex];
	}

	private TrackConnector connectorForArrow(Transform arrow) {
		float bestAngle = float.MaxValue;
		int bestIndex = -1;
		for (var idx = 0; idx < switchBetweenLength; idx++) { 
			TrackConnector connector = switchBetween[idx];
			if (connector == null) break;

			// Same angle test as arrowForConnector, turned around: for one arrow, pick the branch
			// whose far end lies most in its direction.
			TrackConnector otherEnd = connector.otherEnd();
			float angle = Vector3.Angle(
				otherEnd.transform.position - fromConnector.transform.position, 
				arrow.transform.position - fromConnector.transform.position
			);
			if (angle < bestAngle) { 
				bestAngle = angle;
				bestIndex = idx;
			}
		}
		return switchBetween[bestIndex];
	}

	public void onFreeOfObstacles() {
		// Do nothing!
	}
}
