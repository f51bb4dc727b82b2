/*
 * Handles train pieces by spawning a temporary instance of the train prefab, attaching it to the
 * editor track and reading the result. canPlaceTrain walks the track graph from the nearest track
 * point in both directions and accepts the spot only if the track continues far enough without
 * dead ends or switch pieces. snapTrainModel copies the attached train and wagon transforms onto a
 * preview model. placeTrain records which placed tracks the wagons touch before adding the piece
 * to the level, and findAttachedTrains reads those records back. Every method that spawns an
 * instance destroys it before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LevelEditor
{
    /**
     * Checks, snaps and places train pieces on the tracks of an editor level
     **/
    public class TrainPlacement : MonoBehaviour
    {
        [SerializeField]
        private EditorTracksManager tracksManager;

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

        public bool canPlaceTrain(Piece piece, Vector3 position, float rotation)
        {
            // With no track pieces placed there is nothing to attach to, so the check fails before
            // any instance is spawned.
            if (!tracksManager.tuples.Where(x=>x.editorInstance.piece.type == PieceType.track).Any())
            {
                return false;
            }

            var tuples = tracksManager.tuples;

            var trainInstance = GameObject.Instantiate(piece.prefab);
            trainInstance.transform.position = position;
            trainInstance.transform.eulerAngles = trainInstance.transform.eulerAngles.set(y: rotation);

            var train = trainInstance.gameObject.GetComponentInChildren<Train>();

            var goodSpot = true;

            // Both neighbours of the nearest point must exist; a point at the open end of a track
            // rejects the spot at once.
            var point = train.nearestTrackPoint(PlayMode.levelEditor);
            TrackPoint better = null;
            var prevPoint = point.previous;
            var nextPoint = point.next;
            if (prevPoint == null || nextPoint == null)
            {
                goodSpot = false;
            }
            else
            {
                if (prevPoint == null)
                {
                    better = nextPoint;
                } else if (nextPoint == null)
                {
                    better = prevPoint;
                } else
                {
                    // better becomes the neighbour farther from a point 1000 units ahead of the
                    // train, which is the one behind it. Example: a train facing +z at the origin,
                    // with previous at z -0.5 and next at z 0.5, has previous 1000.5 away and next
                    // 999.5 away, so better = previous.
                    Vector3 testPoint = train.transform.position + train.transform.forward * 1000.0f;
                    if (Vector3.Distance(testPoint, prevPoint.transform.position) < Vector3.Distance(testPoint, nextPoint.transform.position))
                    {
                        better = nextPoint;
                    }
                    else
                    {
                        better = prevPoint;
                    }
                }

                if (better == null)
                {
                    goodSpot = false;
                }
                else if (isSwitchPiece(better) || isSwitchPiece(point))
                {
                    goodSpot = false;
                }
                else
                {
                    var totalTrainLength = 0.0f;
                    foreach (var wagon in train.wagons)
                    {
                        totalTrainLength += wagon.length;
                    }
                    var firstWagonLength = train.wagons.First().length + float.Epsilon; // add epsilon to make sure comparisons are inclusive
                    // Starts at minus the total wagon length and adds segment lengths until it
                    // reaches zero; wagons of 0.6 and 0.4 with segments of 0.25 need four steps.
                    var backFollowDistance = -totalTrainLength;

                    var current = better;
                    var previous = point;
                    
                    // Check all railroads exist forwards
                    while (backFollowDistance < 0.0f)
                    {
                        // Every point on the walked span must have both neighbours, so a dead end
                        // within the train's length rejects the spot.
                        if (current.next == null || current.previous == null || previous.next == null || previous.previous == null)
                        {
                            goodSpot = false;
                            break;
                        }
                        var tmp = current;
                        // Steps one point further in the direction of better, passing previous as
                        // the point it came from; a null result also rejects the spot.
                        current = current.nextPoint(previous);
                        previous = tmp;
                        if (current == null || previous == null)
                        {
                            goodSpot = false;
                            break;
                        }
                        // Any switch piece inside the span rejects the spot.
                        if (isSwitchPiece(current) || isSwitchPiece(previous))
                        {
                            goodSpot = false;
                            break;
                        }
                        var distance = Vector3.Distance(current.position, previous.position);
                        backFollowDistance += distance;
                    }

                    // Check all railroads exist backwards
                    var followDistance = firstWagonLength;
                    // The second walk starts from the same segment but advances previous instead,
                    // covering the opposite direction for only the first wagon's length.
                    current = better;
                    previous = point;
                    while (followDistance > 0.0f)
                    {
                        if (current.next == null || current.previous == null || previous.next == null || previous.previous == null)
                        {
                            goodSpot = false;
                            break;
                        }
                        var tmp = previous;
                        previous = previous.nextPoint(current);
                        current = tmp;
                        if (current == null || previous == null)
                        {
                            goodSpot = false;
                            break;
                        }
                        if (isSwitchPiece(current) || isSwitchPiece(previous))
                        {
                            goodSpot = false;
                            break;
                        }
                        var distance = Vector3.Distance(current.position, previous.position);
                        followDistance -= distance;
                    }
                }
            }

            GameObject.Destroy(trainInstance);

            return goodSpot;
        }

        /// <summary>
        /// GetComponentInParent also checks the point's own object, so a point on the switch object
        /// or under it counts.
        /// </summary>
        private static bool isSwitchPiece(TrackPoint point)
        {
            return point.GetComponentInParent<EditorSwitchPiece>() != null;
        }

        /// <summary>
        /// Spawns a probe at the requested spot, lets it attach to the nearest track and copies the
        /// engine and each wagon transform onto model. model's children must follow the prefab's
        /// child layout, because wagons are matched by sibling-index path. model itself is only
        /// moved, never attached to the track.
        /// </summary>
        public void snapTrainModel(Piece piece, Vector3 position, float rotation, GameObject model)
        {
            var trainInstance = GameObject.Instantiate(piece.prefab);
            trainInstance.transform.position = position;
            trainInstance.transform.eulerAngles = trainInstance.transform.eulerAngles.set(y: rotation);

            var train = trainInstance.gameObject.GetComponentInChildren<Train>();
            
            train.connectToRail(PlayMode.levelEditor);
            train.move(0);

            foreach (var wagon in train.wagons)
            {
                wagon.updatePosition();
            }

            model.transform.position = train.transform.position;
            model.transform.rotation = train.transform.rotation;

            var wagons = trainInstance.GetComponentsInChildren<Wagon>();
            foreach (var wagon in wagons)
            {
                var path = new Stack<int>();
                var stackObject = wagon.gameObject;
                while (stackObject != trainInstance)
                {
                    path.Push(stackObject.transform.GetSiblingIndex());
                    stackObject = stackObject.transform.parent.gameObject;
                }
                var wagonModel = model.gameObject.transform;
                while (path.Any())
                {
                    wagonModel = wagonModel.GetChild(path.Pop());
                }
                wagonModel.transform.position = wagon.transform.position;
                wagonModel.transform.rotation = wagon.transform.rotation;
            }

            GameObject.Destroy(trainInstance);
        }

        /// <summary>
        /// Attaches a probe train the same way as snapTrainModel and stores a new unflipped
        /// PieceInstance in level. The instance keeps the requested position and rotation rather
        /// than the snapped transform, plus the list of placed tracks under its wagons.
        /// </summary>
        public PieceInstance placeTrain(Piece piece, Vector3 position, float rotation, CustomLevel level)
        {
            var trainInstance = GameObject.Instantiate(piece.prefab);
            trainInstance.transform.position = position;
            trainInstance.transform.eulerAngles = trainInstance.transform.eulerAngles.set(y: rotation);

            var train = trainInstance.gameObject.GetComponentInChildren<Train>();

            train.connectToRail(PlayMode.levelEditor);
            train.move(0);
            foreach (var wagon in train.wagons)
            {
                wagon.updatePosition();
            }

            var newTrainPiece = new PieceInstance(piece)
            {
                position = position,
                rotation = rotation,
                flipped = false
            };

            var connectedTracks = new List<PieceInstance>();
            // Collects the editor instances of the tracks holding each wagon's toPoint and
            // fromPoint, skipping duplicates; two wagons on track A, with the second reaching into
            // B, give [A, B].
            foreach (var wagon in train.wagons)
            {
                var toTrack = wagon.toPoint.trackPiece();
                // Finds the placed piece whose running object has that TrackPiece among its
                // children, then takes that piece's editor instance.
                var toTrackInstance = tracksManager.tuples.Find(x => x.correspondingObject.GetComponentsInChildren<TrackPiece>().Any(y => y == toTrack)).editorInstance;
                if (!connectedTracks.Contains(toTrackInstance))
                {
                    connectedTracks.Add(toTrackInstance);
                }
                var fromTrack = wagon.fromPoint.trackPiece();
                var fromTrackInstance = tracksManager.tuples.Find(x => x.correspondingObject.GetComponentsInChildren<TrackPiece>().Any(y => y == fromTrack)).editorInstance;
                if (!connectedTracks.Contains(fromTrackInstance))
                {
                    connectedTracks.Add(fromTrackInstance);
                }
            }

            newTrainPiece.wagonProperties = new WagonProperties
            {
                connectedTracks = connectedTracks
            };

            level.placePiece(newTrainPiece);

            GameObject.Destroy(trainInstance);
            
            return newTrainPiece;
        }

        /// <summary>
        /// Returns every placed train whose recorded connectedTracks contains track, in
        /// placedPieces order; the list is empty when none do.
        /// </summary>
        public static List<PieceInstance> findAttachedTrains(PieceInstance track, CustomLevel level)
        {
            var trains = level.placedPieces.Where(x => x.piece.type == PieceType.train);
            List<PieceInstance> result = new List<PieceInstance>();
            foreach (var train in trains)
            {
                if (train.wagonProperties.connectedTracks.Contains(track))
                {
                    result.Add(train);
                }
            }
            return result;
        }

    }
}
