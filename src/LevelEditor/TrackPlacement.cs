/*
 * Offers two placement aids for track pieces, both reading the placed pieces held by
 * tracksManager. snapTrackToTrack spawns a throwaway copy of the piece and moves it over a 3 by 3
 * grid of offsets around the requested position. It returns the last offset at which enough of the
 * copy's connectors find a match. canPlaceTrack lets every piece without a StraightTrack component
 * through, and rejects a straight piece that would overlap a placed straight piece on the same
 * line with the same rotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace LevelEditor
{
    /**
     * Snaps track pieces to neighbouring track and checks whether they can be placed in an editor level
     **/
    public class TrackPlacement : MonoBehaviour
    {
        [SerializeField]
        private EditorTracksManager tracksManager;

        /// <summary>
        /// Runs in the editor when the component loads or changes, so the reference is filled
        /// before play; if no manager exists in the scene, it stays null and an error is logged.
        /// </summary>
        private void OnValidate()
        {
            if (tracksManager == null)
            {
                tracksManager = FindObjectOfType<EditorTracksManager>();
                if (tracksManager == null)
                {
                    UnityEngine.Debug.LogError("No tracksManager script in scene!", this);
                }
            }
        }

        public Vector3 snapTrackToTrack(Piece piece, Vector3 position, float rotation, bool flipped)
        {
            var tuples = tracksManager.tuples;

            // The probe instance exists only for this call and is destroyed once every candidate
            // has been tried.
            var trackInstance = GameObject.Instantiate(piece.prefab);
            trackInstance.transform.position = new Vector3(100.0f, 100.0f, 100.0f);
            trackInstance.transform.eulerAngles = trackInstance.transform.eulerAngles.set(y: rotation);
            trackInstance.transform.localScale = trackInstance.transform.localScale.setFlip(flipped);

            // Connectors are classified once, while the probe sits at the fixed parking point;
            // only those reporting no match there are checked at the candidate positions.
            var connectors = trackInstance.GetComponentsInChildren<TrackConnector>();
            var maleConnectors = new List<TrackConnector>();
            var startingPosition = position;
            foreach (var connector in connectors)
            {
                var matchingConnectors = connector.matchingConnectors();
                if (matchingConnectors[0] == null)
                {
                    maleConnectors.Add(connector);
                }
            }
            var bestPosition = startingPosition;
            // Tries offsets of -0.5, 0 and +0.5 on x and z, each snapped to the grid; a request at
            // (2.3, 0, 4.1) gives raw candidates spanning x 1.8 to 2.8 and z 3.6 to 4.6. Later
            // candidates overwrite bestPosition, so the last qualifying one in i-then-j order
            // wins, and if none qualifies the unsnapped request is returned.
            for (var i = -1; i < 2; ++i)
            {
                for (var j = -1; j < 2; ++j)
                {
                    trackInstance.transform.position = startingPosition.set(x: startingPosition.x + i * 0.5f, z: startingPosition.z + j * 0.5f);
                    trackInstance.transform.position = EditorMath.snapVectorToGrid(trackInstance.transform.position);
                    // The count is reset for each candidate: a road piece needs two matching
                    // connectors there, any other type needs one.
                    var requiredConnections = piece.type == PieceType.road ? 2 : 1;
                    foreach (var maleConnector in maleConnectors)
                    {
                        var matchingConnectors = maleConnector.matchingConnectors();
                        if (matchingConnectors[0] != null)
                        {
                            --requiredConnections;
                            if (requiredConnections <= 0)
                            {
                                bestPosition = trackInstance.transform.position;
                            }
                        }
                    }
                }
            }
            GameObject.Destroy(trackInstance);

            return bestPosition;
        }

        /// <summary>
        /// Maps the four straight piece names to the lengths used in the overlap test; any other
        /// name throws ArgumentException, so a StraightTrack prefab with another name makes
        /// canPlaceTrack throw.
        /// </summary>
        private float trackLength(Piece piece)
        {
            if (piece.name == "Track - Straight Semi")
            {
                return 0.25f;
            }
            if (piece.name == "Track - Straight")
            {
                return 0.5f;
            }
            if (piece.name == "Track - Straight x2")
            {
                return 1.0f;
            }
            if (piece.name == "Track - Straight x3")
            {
                return 1.5f;
            }
            throw new System.ArgumentException();
        }

        /// <summary>
        /// Separation along the running axis, picked the same way as rotatedAxis in canPlaceTrack;
        /// the cross axis is ignored because only pieces on the same line reach this call.
        /// </summary>
        private float distance(Vector3 a, Vector3 b, bool rotatedAxis)
        {
            if (rotatedAxis)
            {
                return Math.Abs(a.x - b.x);
            }
            else
            {
                return Math.Abs(a.z - b.z);
            }
        }

        public bool canPlaceTrack(Piece piece, Vector3 position, float rotation, bool flipped)
        {
            if (piece.prefab.GetComponent<StraightTrack>() == null)
            {
                return true;
            }
            var length1 = trackLength(piece);
            // Turned by 90 or 270 degrees, the track runs along the x axis.
            var rotatedAxis = rotation % 180.0f != 0.0f;
            var tuples = tracksManager.tuples
                .Where(x => x.editorInstance.gameObject.GetComponent<StraightTrack>() != null)
                .Select(x => x.editorInstance);
            foreach (var tupleInstance in tuples)
            {
                // Rotations are compared exactly, so a piece at 90 and one at 270 are never
                // checked against each other, even though they share an axis.
                if (rotation != tupleInstance.rotation)
                {
                    continue;
                }
                // The coordinate across the running axis must match exactly, otherwise the pieces
                // are on different lines.
                if ((rotatedAxis ? tupleInstance.position.z : tupleInstance.position.x) != (rotatedAxis ? position.z : position.x))
                {
                    continue;
                }
                var length2 = trackLength(tupleInstance.piece);
                if (tupleInstance.piece.name == "Track - Straight Semi")
                {
                    // Example: with a new Straight at z 0 and a semi at z 0.5, the limit becomes
                    // 0.5 - 0.25 = 0.25; the distance 0.5 is not below it, so the piece fits,
                    // whereas 0.5 + 0.25 = 0.75 would have rejected it.
                    if ((rotatedAxis ? tupleInstance.position.x : tupleInstance.position.z) > (rotatedAxis ? position.x : position.z))
                    {
                        length2 = -0.25f;
                    }
                }
                // Likewise a new semi above the other piece reaches -0.25 in place of length1, and the
                // other piece keeps its own length.
                if (piece.name == "Track - Straight Semi")
                {
                    if ((rotatedAxis ? tupleInstance.position.x : tupleInstance.position.z) < (rotatedAxis ? position.x : position.z))
                    {
                        // Example: a new semi at z 1 with a Straight at z 0.5 gives length2 = 0.5
                        // - 0.5 = 0 and a limit of 0.25 against a distance of 0.5, so it fits.
                        length2 -= length1 + 0.25f;
                    }
                }
                // Two Straights 0.75 apart give 0.75 < 1.0 and are rejected; at 1.0 apart they are
                // accepted.
                if (distance(tupleInstance.position, position, rotatedAxis) < length1 + length2)
                {
                    return false;
                }
            }
            return true;
        }
    }

}
