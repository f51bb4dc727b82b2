/*
 * Checks, previews and records car placements in the level editor. Each method spawns a throwaway
 * copy of the car prefab at the requested position and yaw, reads its Car component against the
 * track, then destroys the copy. canPlaceCar walks the track both ways from the car, snapCarModel
 * copies the rail-attached pose onto a preview model, and placeCar adds a PieceInstance that lists
 * the road pieces under the car, which findAttachedCars later matches against.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LevelEditor {
    public class CarPlacement : MonoBehaviour {
        [SerializeField]
        private EditorTracksManager tracksManager = null;
        /// <summary>
        /// In the editor, fills an unassigned tracksManager from the scene and logs an error when
        /// there is none.
        /// </summary>
        private void OnValidate() {
            if(tracksManager == null) {
                tracksManager = FindObjectOfType<EditorTracksManager>();
                if(tracksManager == null) {
                    Debug.LogError("No tracksManager script in scene!",this);
                }
            }
        }

        /// <summary>
        /// Returns false at once when no road piece is placed. Otherwise the car's nearest point
        /// needs both neighbours, neither that point nor the neighbour behind it may be on a
        /// crossing piece, and a full car length of track on each side must avoid crossings and
        /// dead ends.
        /// </summary>
        public bool canPlaceCar(Piece piece,Vector3 position,float rotation) {
            if(!tracksManager.tuples.Where(x=> {
                return x.editorInstance.piece.type == PieceType.road;
            }).Any()) {
                return false;
            }

            List<EditorTracksManager.PieceTuple> tuples = tracksManager.tuples;

            GameObject tempObject = GameObject.Instantiate(piece.prefab);
            tempObject.transform.position = position;
            tempObject.transform.eulerAngles = tempObject.transform.eulerAngles.set(y:rotation);

            Car car = tempObject.gameObject.GetComponentInChildren<Car>();

            bool isAllowed = true;

            TrackPoint nearestPoint = car.nearestTrackPoint(PlayMode.levelEditor);
            TrackPoint secondNearestPoint = null;

            TrackPoint prevPoint = nearestPoint.previous;
            TrackPoint nextPoint = nearestPoint.next;
            // A track end (missing previous or next) rejects the spot before any direction test.
            if(prevPoint == null || nextPoint == null) {
                isAllowed = false;
            } else {
                if(prevPoint == null) {
                    secondNearestPoint = nextPoint;
                } else if(nextPoint == null) {
                    secondNearestPoint = prevPoint;
                } else {
                    // A point 1000 units ahead stands in for the car's heading, and the neighbour
                    // farther from it is taken as the one behind. Example: car at the origin
                    // facing +x, previous at x=1, next at x=-1; previous is nearer, so next
                    // becomes secondNearestPoint.
                    Vector3 fakeForwardPoint = (car.transform.position + car.transform.forward * 1000);
                    if(Vector3.Distance(fakeForwardPoint,(prevPoint.transform.position))
                        < Vector3.Distance(fakeForwardPoint,nextPoint.transform.position)) {
                        secondNearestPoint = nextPoint;
                    } else {
                        secondNearestPoint = prevPoint;
                    }
                }

                if(secondNearestPoint == null) {
                    isAllowed = false;
                } else if(isCrossingPiece(secondNearestPoint) || isCrossingPiece(nearestPoint)) {
                    isAllowed = false;
                } else {
                    float length = car.length;
                    float epsilon = float.Epsilon;

                    // in negative direction
                    {
                        // Shifts the pair op1/op2 one point per step away from nearestPoint and
                        // adds each segment length until the offset reaches zero. Example: length
                        // 3 with segments of 1.5 gives -3, -1.5, 0 and stops after two steps.
                        float offset = -length;

                        TrackPoint op1 = secondNearestPoint;
                        TrackPoint op2 = nearestPoint;

                        while(offset < 0) {
                            // Every visited point needs both neighbours, so a car length that runs
                            // off a track end is refused.
                            if(op1.next == null || op1.previous == null || op2.next == null || op2.previous == null) {
                                isAllowed = false;
                                break;
                            }

                            TrackPoint temp = op1;

                            op1 = op1.nextPoint(op2);
                            op2 = temp;

                            if(op1 == null || op2 == null) {
                                isAllowed = false;
                                break;
                            }

                            if(isCrossingPiece(op1) || isCrossingPiece(op2)) {
                                isAllowed = false;
                                break;
                            }

                            float subOffset = Vector3.Distance(op1.position,op2.position);
                            offset += subOffset;
                        }
                    }

                    // in positive direction
                    {
                        // Mirrors the walk above on the other side, subtracting segment lengths
                        // until the offset is no longer positive.
                        float offset = +length + epsilon;

                        TrackPoint op1 = secondNearestPoint;
                        TrackPoint op2 = nearestPoint;

                        while(offset > 0) {
                            if(op1.next == null || op1.previous == null || op2.next == null || op2.previous == null) {
                                isAllowed = false;
                                break;
                            }
                            TrackPoint temp = op2;

                            op2 = op2.nextPoint(op1);
                            op1 = temp;

                            if(op1 == null || op2 == null) {
                                isAllowed = false;
                                break;
                            }

                            if(isCrossingPiece(op1) || isCrossingPiece(op2)) {
                                isAllowed = false;
                                break;
                            }

                            float subOffset = Vector3.Distance(op1.position,op2.position);
                            offset -= subOffset;
                        }
                    }

                }

            }

            // Reached on every path after the instantiate, so no temporary copy is left behind.
            GameObject.Destroy(tempObject);

            return isAllowed;
        }

        /// <summary>
        /// True when the point sits anywhere under an EditorRoadCrossingPiece.
        /// </summary>
        static bool isCrossingPiece(TrackPoint point) {
            return point.GetComponentInParent<EditorRoadCrossingPiece>() != null;
        }


        /// <summary>
        /// Moves a preview model to the pose a car placed here would take once on the rail, without
        /// adding anything to the level.
        /// </summary>
        public void snapCarModel(Piece piece,Vector3 position,float rotation,GameObject model) {
            GameObject tempObject = GameObject.Instantiate(piece.prefab);

            tempObject.transform.position = position;
            tempObject.transform.eulerAngles = tempObject.transform.eulerAngles.set(y:rotation);

            Car car = tempObject.gameObject.GetComponentInChildren<Car>();

            // connectToRail, a zero move and updatePosition, in this order, leave the car's
            // transform at its rail-attached pose before it is copied.
            car.connectToRail(PlayMode.levelEditor);
            car.move(0);
            car.updatePosition();

            model.transform.position = car.transform.position;
            model.transform.rotation = car.transform.rotation;

            GameObject.Destroy(tempObject);
        }

        public PieceInstance placeCar(Piece piece,Vector3 position,float rotation,CustomLevel level) {
            GameObject tempObject = GameObject.Instantiate(piece.prefab);

            tempObject.transform.position = position;
            tempObject.transform.eulerAngles = tempObject.transform.eulerAngles.set(y:rotation);

            Car car = tempObject.gameObject.GetComponentInChildren<Car>();

            car.connectToRail(PlayMode.levelEditor);
            car.move(0);
            car.updatePosition();


            // The instance stores the requested position and rotation, not the snapped pose, and
            // flipped is always false.
            PieceInstance instance = new PieceInstance(piece) {
                position = position,
                rotation = rotation,
                flipped = false
            };

            // Collects the editor instances whose objects contain the track pieces under toPoint
            // and fromPoint; when both lie on one piece it is listed once.
            List<PieceInstance> connectedTracks = new List<PieceInstance>();
            var trackPiece = car.toPoint.trackPiece();
            PieceInstance tempInstance = this.tracksManager.tuples.Find(x => {
                return x.correspondingObject.GetComponentsInChildren<TrackPiece>().Any(y => {
                    return y == trackPiece;
                });
            }).editorInstance;
            if(!connectedTracks.Contains(tempInstance)) {
                connectedTracks.Add(tempInstance);
            }

            trackPiece = car.fromPoint.trackPiece();
            tempInstance = this.tracksManager.tuples.Find(x => {
                return x.correspondingObject.GetComponentsInChildren<TrackPiece>().Any(y => {
                    return y == trackPiece;
                });
            }).editorInstance;
            if(!connectedTracks.Contains(tempInstance)) {
                connectedTracks.Add(tempInstance);
            }

            instance.wagonProperties = new WagonProperties() {
                connectedTracks = connectedTracks
            };

            level.placePiece(instance);

            GameObject.Destroy(tempObject);

            return instance;
        }

        /// <summary>
        /// Returns, in placement order, each placed car whose connectedTracks contain the given
        /// road instance; empty when none do.
        /// </summary>
        public static List<PieceInstance> findAttachedCars(PieceInstance road,CustomLevel level) {
            IEnumerable<PieceInstance> placedCarInstancees = level.placedPieces.Where(x => x.piece.type == PieceType.car);

            List<PieceInstance> attachedWagons = new List<PieceInstance>();
            foreach(var placedCarInstance in placedCarInstancees) {
                if(placedCarInstance.wagonProperties.connectedTracks.Contains(road)) {
                    attachedWagons.Add(placedCarInstance);
                }
            }
            return attachedWagons;
        }
    }
}
