/*
 * Links one end of a track piece to the touching end of a neighbouring piece. Awake reads the
 * GameObject's name to decide whether it is the piece's start, its end, or something else.
 * overlappingConnectors finds other connectors in a box on the TrackConnectors layer, and
 * matchingConnectors keeps those facing roughly the opposite way. connectTo then writes each
 * side's boundary TrackPoint into the other's previous or next link. A connector named neither
 * Start nor End has no track point and leaves its own side unchanged when linked.
 */
using UnityEngine;

public class TrackConnector : MonoBehaviour {
	/// <summary>
	/// Set once in Awake from the object's name, and every later method branches on it, so renaming
	/// the child changes its behaviour.
	/// </summary>
	private Type type;

	void Awake() {
		switch(name) {
		case "Start":
		  type = Type.Start;
		  break;
		case "End":
		  type = Type.End;
		  break;
		default:
			type = Type.Other;
			break;
		}
	}

	public TrackConnector[] overlappingConnectors() {
		// NameToLayer gives a layer index, and shifting 1 by it builds the bitmask the query
		// expects.
		int layer = 1 << LayerMask.NameToLayer("TrackConnectors");
		// To avoid allocations, create the array with a fixed larger size.
		Collider[] colliders = new Collider[5]; 

		// Find all colliders hitting the middle of this track connector.
		int numberOfColliders = Physics.OverlapBoxNonAlloc(
			transform.position, 
			transform.localScale, 
			colliders, 
			Quaternion.identity, 
			layer,
			QueryTriggerInteraction.Collide
		);

		// Sized by the hit count, which includes this connector itself. When it is skipped, the
		// last slot stays null, and callers stop at the first null for that reason.
		TrackConnector[] connectors = new TrackConnector[numberOfColliders];
		var connectorsIndex = 0; 
		for (var idx = 0; idx < numberOfColliders; idx++) {
			GameObject go = colliders[idx].gameObject;

			// Ignore this own connector.
			if (ReferenceEquals(go, this.gameObject)) continue;
			
			connectors[connectorsIndex] = go.GetComponent<TrackConnector>();
			connectorsIndex++;
		}

		return connectors;
	}

	public TrackConnector[] matchingConnectors() {
		TrackConnector[] overlapping = overlappingConnectors();
		var length = overlapping.Length;

		// Both directions run from the centre to the point ahead of it, so only orientation is
		// compared, not position.
		Vector3 direction = directionVector() - transform.position;

		TrackConnector[] matching = new TrackConnector[length];
		var matchingIndex = 0; 
		for (var idx = 0; idx < length; idx++) { 
			TrackConnector connector = overlapping[idx];
			if (connector == null) break; // Break on null entries (array smaller than expected).
			Vector3 otherDirection = connector.directionVector() - connector.transform.position;
			float angle = Vector3.Angle(direction, otherDirection);
			// Joining ends face each other, so their directions are nearly opposite: 180 degrees
			// passes and 160 does not. Matches are packed at the front, which leaves trailing
			// nulls.
			if (angle > 170) {
				// Append to matching connectors.
				matching[matchingIndex] = connector;
				matchingIndex++;
			}
		}
		return matching;
	}

	/// <summary>
	/// Links both ways: this connector's point receives the other's point, then the reverse.
	/// </summary>
	public void connectTo(TrackConnector connector) {
		connectTo(connector.trackPoint());
		connector.connectTo(trackPoint());
	}

	private void connectTo(TrackPoint point) {
		// A start connector sets its point's previous link and an end connector its next link.
		// Nothing is written for other connectors.
		if (type == Type.Start) {
			trackPoint().previous = point;
		} else if (type == Type.End) {
			trackPoint().next = point;
		} else { 
			// Track switch
		}
	}

	private TrackPoint trackPoint() {
		if (type == Type.Start) {
			return trackPiece().startPoint;
		} else if (type == Type.End) {
			return trackPiece().endPoint;
		} else {
			return null;
		}
	}

	public TrackPiece trackPiece() {
		// The connector must be a direct child of its TrackPiece object.
		return transform.parent.gameObject.GetComponent<TrackPiece>();
	}

	public TrackConnector otherEnd() {
		if (type == Type.Start) {
			return trackPiece().endConnector;
		} else if (type == Type.End) {
			return trackPiece().startConnector;
		} else {
			return null;
		}
	}

	public Vector3 directionVector() {
		// A local point half the z scale ahead of the centre, turned into world space. It is the
		// tip of the direction line drawn in the gizmo.
		return transform.TransformPoint(new Vector3(0, 0, transform.localScale.z / 2));
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position, directionVector());
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(directionVector(), 0.01f);
	}

	private enum Type {
		Start,
		End,
		Other,
	}
}
