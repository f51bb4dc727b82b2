/*
 * Links every track piece, switch and train in the scene in a fixed order. Non-priority pieces are
 * linked first and priority pieces after them. Where ends overlap, the priority piece's links are
 * written last and win. Switches then pick their initial branch, and trains attach last.
 */
using System.Linq;
using UnityEngine;

public class TracksManager : MonoBehaviour {
		
	[SerializeField]
	private bool connectOnStart;

	// Use this for initialization
	void Start () {
		if (connectOnStart) {
			connectAllTracks();
		}
	}

	[ContextMenu("Connect Tracks")]
	public void connectAllTracks(PlayMode mode = PlayMode.classic) {
		var tracks = FindObjectsOfType<TrackPiece>().AsEnumerable();
		var orderedTracks = tracks.OrderBy(track => {
			// Weighting x by 1000 makes x dominate, so pieces sort by x and then by y.
			return track.transform.position.x * 1000 + track.transform.position.y;
		});

		var nonPriorityTracks = orderedTracks.Where(track => !track.hasPriority);
		foreach (var track in nonPriorityTracks) {
			TracksManager.connectTrack(track.startConnector);
			TracksManager.connectTrack(track.endConnector);
		}

		var priorityTracks = orderedTracks.Where(track => track.hasPriority);
		foreach (var track in priorityTracks) {
			TracksManager.connectTrack(track.startConnector);
			TracksManager.connectTrack(track.endConnector);
		}

		var switches = FindObjectsOfType<TrackSwitch>();
		foreach (var trackSwitch in switches) {
			trackSwitch.initialConnect();
		}

		// Find all trains and do the initial connect manually.
		foreach (Train train in FindObjectsOfType<Train>()) {
			train.connectToRail(mode);
		}
	}

	public static void connectTrack(TrackConnector connector) {
		if (connector == null) return;
		var matching = connector.matchingConnectors();
		var length = matching.Length;
		for (var idx = 0; idx < length; idx++) { 
			var match = matching[idx];
			// matchingConnectors pads its result with nulls, so the first null ends the real
			// matches.
			if (match == null) break; // Break on nulls (preallocated array)
			connector.connectTo(match);
		}
	}
}
