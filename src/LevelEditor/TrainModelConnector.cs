/*
 * Keeps the editor objects of trains and cars aligned with their running counterparts after each
 * track update. Awake subscribes to the manager's onTracksUpdated. On each call, every train or
 * car not yet attached at both ends is attached at the nearest point of the track named by its
 * wagonProperties.trainConnectionTrack. The resulting transforms are then copied back onto the
 * editor instance, wagon by wagon for trains.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LevelEditor
{
    /**
     * Connects model trains and cars in an editor level to the tracks they are placed on
     **/
    public class TrainModelConnector : MonoBehaviour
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

        /// <summary>
        /// tracksManager must already be assigned at this point, otherwise subscribing throws a
        /// NullReferenceException.
        /// </summary>
        private void Awake()
        {
            tracksManager.onTracksUpdated += connectTrainModels;
        }

        private void connectTrainModels(List<EditorTracksManager.PieceTuple> tuples)
        {
            foreach (var tuple in tuples.Where(x => x.editorInstance.piece.type == PieceType.train))
            {
                var model = tuple.correspondingObject;
                var train = model.gameObject.GetComponentInChildren<Train>();
                // Trains already attached at both ends are left alone, so repeated track updates
                // do not move them again.
                if (train.toPoint != null && train.fromPoint != null)
                {
                    continue;
                }
                var trackInstance = tuple.editorInstance.wagonProperties.trainConnectionTrack;
                // Maps the track's editor instance to its running object by reference match within
                // the same tuple list.
                var trackRoot = 
                    tuples.Find(x => x.editorInstance == trackInstance).correspondingObject;
                var track = trackRoot.GetComponentInChildren<TrackPiece>();
                var point = train.nearestPointOnTrack(track, PlayMode.levelEditor);
                train.connectToRail(point);
                // Wagon transforms are refreshed after attaching, so the copies below read
                // positions on the rail.
                foreach (var wagon in train.wagons)
                {
                    wagon.updatePosition();
                }

                tuple.editorInstance.gameObject.transform.position = train.transform.position;
                tuple.editorInstance.gameObject.transform.rotation = train.transform.rotation;

                var wagons = model.gameObject.GetComponentsInChildren<Wagon>();
                foreach (var wagon in wagons)
                {
                    // Records the sibling index of each level from the wagon up to the model root,
                    // then replays them from the root down on the editor object, which must share
                    // the same child layout. Example: a wagon at model/child 1/child 0 pushes 0
                    // then 1, and popping gives GetChild(1).GetChild(0).
                    var path = new Stack<int>();
                    var stackObject = wagon.gameObject;
                    while (stackObject != model)
                    {
                        path.Push(stackObject.transform.GetSiblingIndex());
                        stackObject = stackObject.transform.parent.gameObject;
                    }
                    var wagonModel = tuple.editorInstance.gameObject.transform;
                    while (path.Any())
                    {
                        wagonModel = wagonModel.GetChild(path.Pop());
                    }
                    wagonModel.transform.position = wagon.transform.position;
                    wagonModel.transform.rotation = wagon.transform.rotation;
                }
            }

            // Cars have a single body, so only the car's own transform is copied after its
            // position is updated.
            foreach (var tuple in tuples.Where(x => x.editorInstance.piece.type == PieceType.car))
            {
                var model = tuple.correspondingObject;
                var car = model.gameObject.GetComponentInChildren<Car>();
                if (car.toPoint != null && car.fromPoint != null)
                {
                    continue;
                }
                var trackInstance = tuple.editorInstance.wagonProperties.trainConnectionTrack;
                var trackRoot =
                    tuples.Find(x => x.editorInstance == trackInstance).correspondingObject;
                var track = trackRoot.GetComponentInChildren<TrackPiece>();
                var point = car.nearestPointOnTrack(track, PlayMode.levelEditor);
                car.connectToRail(point);
                car.updatePosition();

                tuple.editorInstance.gameObject.transform.position = car.transform.position;
                tuple.editorInstance.gameObject.transform.rotation = car.transform.rotation;
            }
        }
    }
}
