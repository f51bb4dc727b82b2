/*
 * Keeps a hidden play-mode copy of every placed editor piece, paired with it in a PieceTuple, and
 * connects their tracks. Adding a piece runs checkTracks immediately, while removing or replacing
 * pieces runs it 0.1 seconds later through Invoke. checkTracks shows the copies in place of the
 * editor objects, connects track connectors and switches, and raises onTracksUpdated. LateUpdate
 * swaps visibility back, so the copies are active only during the frame they are connected or
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LevelEditor
{
    public class EditorTracksManager : MonoBehaviour
    {
        private List<PieceTuple> _tuples = new List<PieceTuple>();
        public List<PieceTuple> tuples
        {
            // Reading tuples has a side effect: it activates the copies and hides the editor
            // objects until the next LateUpdate.
            get
            {
                if (!objectsEnabled)
                {
                    setEnabledObjects(true);
                    objectsEnabled = true;
                }

                return _tuples;
            }
        }

        /// <summary>
        /// Invoked without a null check in checkTracks, so a handler must be attached before pieces
        /// are added.
        /// </summary>
        public event Action<List<PieceTuple>> onTracksUpdated;

        public struct PieceTuple
        {
            public PieceInstance editorInstance;
            public GameObject correspondingObject;
        }

        private bool objectsEnabled = false;
        
        private void OnDisable()
        {
            clearPieces();
        }

        private void LateUpdate()
        {
            if (objectsEnabled)
            {
                setEnabledObjects(false);
                objectsEnabled = false;
            }
        }

        public void addPiece(PieceInstance placedPiece)
        {
            PieceTuple tuple = new PieceTuple()
            {
                editorInstance = placedPiece,
                correspondingObject = makePlaymodeInstance(placedPiece)
            };
            _tuples.Add(tuple);

            checkTracks();
        }

        /// <summary>
        /// Removes the assigned object for that tuple
        /// </summary>
        public void removePiece(PieceInstance placedPiece)
        {
            // PieceTuple is a struct, so when no tuple matches, Find returns a default tuple with
            // both fields null.
            PieceTuple tempTuple = _tuples.Find(x => x.editorInstance == placedPiece);
            Destroy(tempTuple.correspondingObject);
            _tuples.Remove(tempTuple);

            // Invoke calls the method by name, so the string must match checkTracks exactly.
            Invoke("checkTracks", 0.1f);
        }

        /// <summary>
        /// Clears all tracks, then adds new, requiring a re-check
        /// </summary>
        public void setPieces(List<PieceInstance> newPieces)
        {
            clearPieces();

            foreach (var piece in newPieces)
            {
                PieceTuple tuple = new PieceTuple()
                {
                    editorInstance = piece,
                    correspondingObject = makePlaymodeInstance(piece)
                };
                _tuples.Add(tuple);
            }

            Invoke("checkTracks", 0.1f);
        }

        /// <summary>
        /// Clears all placed tracks
        /// </summary>
        public void clearPieces()
        {
            foreach (var tuple in _tuples)
            {
                Destroy(tuple.correspondingObject);
            }
            _tuples.Clear();
        }

        /// <summary>
        /// Connects all the tracks
        /// </summary>
        private void checkTracks()
        {
            // The copies are activated first because GetComponentsInChildren skips inactive
            // objects by default, so connectTracks would find no track pieces or switches on
            // hidden copies.
            setEnabledObjects(true);
            objectsEnabled = true;

            connectTracks();
            onTracksUpdated(tuples);
        }

        /// <summary>
        /// Connects all tracks
        /// </summary>
        private void connectTracks()
        {
            var trackPieces = _tuples.SelectMany(x => x.correspondingObject.GetComponentsInChildren<TrackPiece>());
            foreach (var trackPiece in trackPieces)
            {
                // Every track piece has both connectors connected before any switch runs its
                // initial connection.
                TracksManager.connectTrack(trackPiece.startConnector);
                TracksManager.connectTrack(trackPiece.endConnector);
            }

            var switchPieces = _tuples.SelectMany(x => x.correspondingObject.GetComponentsInChildren<TrackSwitch>());
            foreach (var switchPiece in switchPieces)
            {
                switchPiece.initialConnect();
            }
        }

        private GameObject makePlaymodeInstance(PieceInstance piece)
        {
            var playmodeObject = Instantiate(piece.piece.prefab, transform);
            playmodeObject.transform.position = piece.position;
            playmodeObject.transform.eulerAngles = playmodeObject.transform.eulerAngles.set(y: piece.rotation);
            playmodeObject.transform.localScale = EditorMath.setFlip(playmodeObject.transform.localScale, piece.flipped);

            // Copies start inactive and become visible only through setEnabledObjects.
            playmodeObject.SetActive(false);
            return playmodeObject;
        }

        /// <summary>
        /// True shows every copy and hides every editor object; false does the reverse.
        /// </summary>
        private void setEnabledObjects(bool enabled)
        {
            // first to true
            _tuples.ForEach(x => x.correspondingObject.SetActive(enabled));

            // then to false
            _tuples.ForEach(x => x.editorInstance.gameObject.SetActive(!enabled));
        }

    }
}
