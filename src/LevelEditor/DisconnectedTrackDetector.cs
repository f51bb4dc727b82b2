/*
 * Marks every open connector in the editor's layout with an indicator prefab and rebuilds all
 * indicators on each tracks-manager update. Track and switch connectors get the rail indicator,
 * road connectors the road one. OnDisable removes them all.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace LevelEditor {
    public class DisconnectedTrackDetector : MonoBehaviour {
        [SerializeField]
        private GameObject disconnectedRailIndicatorPrefab = null;
        [SerializeField]
        private GameObject disconnectedRoadIndicatorPrefab = null;

        [Space]
        [SerializeField]
        private EditorTracksManager tracksManager = null;

        /// <summary>
        /// Indicators from the last update; destroyed and cleared before the next one is built.
        /// </summary>
        private List<GameObject> instantiatedIndicators = new List<GameObject>();
        private void OnValidate() {
            if(disconnectedRailIndicatorPrefab == null) {
                Debug.LogError("No broken track indicator prefab assigned",this);
            }
            if(disconnectedRoadIndicatorPrefab == null) {
                Debug.LogError("No broken road indicator prefab assigned",this);
            }
            if(tracksManager == null) {
                tracksManager = FindObjectOfType<EditorTracksManager>();
                if(tracksManager == null) {
                    Debug.LogError("No tracksManager script in scene!",this);
                }
            }
        }
        private void Awake() {
            // Subscribing in Awake needs tracksManager already assigned, which OnValidate handles
            // in the editor.
            this.tracksManager.onTracksUpdated += indicateDisconnectedTracks;
        }

        private void indicateDisconnectedTracks(List<EditorTracksManager.PieceTuple> tuples) {
            // Clearing first keeps one indicator per open connector instead of stacking copies
            // across updates.
            removeAllIndicators();

            var railConnectors = tuples
                .Where(x => x.editorInstance.piece.type == PieceType.track || x.editorInstance.piece.type == PieceType.trackSwitch)
                .SelectMany(x => {
                    return x.correspondingObject.GetComponentsInChildren<TrackConnector>();
                });
            var roadConnectors = tuples
                .Where(x => x.editorInstance.piece.type == PieceType.road)
                .SelectMany(x => {
                    return x.correspondingObject.GetComponentsInChildren<TrackConnector>();
                });

            foreach(var connector in railConnectors) {
                var matchingConnectors = connector.matchingConnectors();
                // A connector counts as open when the first entry of matchingConnectors is null.
                if(matchingConnectors[0] != null)
                    continue;

                // Rail indicators are parented to this object, set on the connector and turned to
                // face against the connector's forward.
                GameObject newIndicator = GameObject.Instantiate(disconnectedRailIndicatorPrefab,transform);
                newIndicator.transform.position = connector.transform.position;
                newIndicator.transform.rotation = Quaternion.LookRotation(-connector.transform.forward);
                instantiatedIndicators.Add(newIndicator);
            }
            foreach(var connector in roadConnectors) {
                var matchingConnectors = connector.matchingConnectors();
                if(matchingConnectors[0] != null)
                    continue;

                GameObject newIndicator = GameObject.Instantiate(disconnectedRoadIndicatorPrefab,transform);
                newIndicator.transform.position = connector.transform.position;
                // Road indicators copy the connector's rotation as it is.
                newIndicator.transform.rotation = connector.transform.rotation;
                instantiatedIndicators.Add(newIndicator);
            }
        }

        private void OnDisable() {
            // Indicators come back with the next tracks update.
            removeAllIndicators();
        }

        private void removeAllIndicators() {
            this.instantiatedIndicators.ForEach(x => GameObject.Destroy(x));
            this.instantiatedIndicators.Clear();
        }
    }
}
