/*
 * Marker component with no members that requires a TrackConnector on its object.
 */
using UnityEngine;

namespace LevelEditor {
    [RequireComponent(typeof(TrackConnector))]
    public class StraightTrackConnector : MonoBehaviour {

    }
}
