/*
 * One node of a doubly linked chain of points that trains follow along a track. On Awake each
 * point splits its name into a base and a trailing number. Unless the links were already set, it
 * looks under the same parent for siblings numbered one lower and one higher and uses them to fill
 * previous and next. TrackConnector later overwrites the links at a piece's ends to join pieces,
 * and nextPoint walks the chain in whichever direction a train arrived from.
 */
using UnityEngine;

public class TrackPoint : MonoBehaviour {

	public TrackPoint next;
	public TrackPoint previous;

	public Station station;
	public bool StationNext;

	public Vector3 position {
		get {
			return transform.position;
		}
	}

	public void Awake() {
		var info = pointInfo(gameObject.name);
		// Links already set beforehand are kept, and a name without a numeric suffix leaves both
		// links null.
		if (next == null && info != null) 
			next = findNext(info.Value, transform.parent);
		if (previous == null && info != null)
			previous = findPrevious(info.Value, transform.parent);
	}

	static PointInfo? pointInfo(string name) {
		// Splits at the last space, so 'Cube 07' gives base 'Cube' and number 7. A name with no
		// space or a non-numeric tail returns null.
		int index = name.LastIndexOf(" ");
		if (index == -1) return null;

		var baseName = name.Substring(0, index);
		var numberText = name.Substring(index + 1);
		int number = 0;
		if (!int.TryParse(numberText, out number)) return null;

		return new PointInfo(baseName, number);
	}

	struct PointInfo {
		internal string name;
		internal int number;

		internal PointInfo(string name, int number) {
			this.name = name;
			this.number = number;
		}
	}

	static TrackPoint findNext(PointInfo info, Transform inTransform) {
		// Rebuilds the sibling name with a two-digit number, so 'Cube 09' looks for 'Cube 10' and
		// 'Cube 1' for 'Cube 02'. No match returns null and ends the chain on that side.
		var nextName = info.name + " " + (info.number + 1).ToString("00");
		Transform nextTransform = inTransform.Find(nextName);
		if (nextTransform == null) return null;

		return nextTransform.GetComponent<TrackPoint>();
	}

	static TrackPoint findPrevious(PointInfo info, Transform inTransform) {
		var previousName = info.name + " " + (info.number - 1).ToString("00");
		Transform previousTransform = inTransform.Find(previousName);
		if (previousTransform == null) return null;

		return previousTransform.GetComponent<TrackPoint>();
	}

	/// <summary>
	/// Returns the neighbour on the far side from the point the caller came from, so travel keeps
	/// its direction.
	/// </summary>
	public TrackPoint nextPoint(TrackPoint from) {
		if (from == next) {
			return previous;
		} else if (from == previous) {
			return next;
		} else {
			// When the caller is neither neighbour, as across a joint between pieces, the travel
			// direction is compared with the direction to each neighbour, and the smaller angle
			// wins.
			var direction = (position - from.position).normalized;
			float nextAngle = Vector3.Angle(direction, next.position - transform.position);
			float previousAngle = Vector3.Angle(direction, previous.position - transform.position);
			if (nextAngle > previousAngle) {
				return previous;
			} else {
				return next;
			}
		}
	}

	public TrackPiece trackPiece() {
		return transform.parent.gameObject.GetComponent<TrackPiece>();
	}

	public void OnDrawGizmos() {
		if (previous != null) {
			Gizmos.color = Color.blue;
			// The far end is raised 0.2 units, so the two lines of a mutual link slant differently
			// instead of overlapping.
			Gizmos.DrawLine(position, previous.position + new Vector3(0, 0.2f, 0));
		}
		if (next != null) {
			Gizmos.color = Color.red;
			Gizmos.DrawLine(position, next.position + new Vector3(0, 0.2f, 0));
		}
		if (station != null) {
			Gizmos.color = Color.grey;
			Gizmos.DrawLine(position, station.transform.position + new Vector3(0, 0.2f, 0));
		}
	}
}
