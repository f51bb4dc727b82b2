/*
 * Ties one placed piece's stored state to a live scene clone: its piece asset, position, Y
 * rotation, flip and station or wagon data. The position, rotation, flip and station setters write
 * both the stored field and the clone, so the two stay in step. setupEditorMode and setupPlayMode
 * throw the clone away and build a new one, and updateTransform then reapplies the stored
 * transform. The constructor runs editor setup, so a clone exists from construction on.
 */
using UnityEngine;

namespace LevelEditor {
    [System.Serializable]
    public class PieceInstance {
        private Piece _piece;
        private Vector3 _position;
        private float _rotation;
        private bool _flipped;
        private StationProperties _stationProperties;
        private WagonProperties _wagonProperties;
        private GameObject _gameObject;

        public PieceInstance(Piece piece) {
            _piece = piece;
            setupEditorMode();
        }

        // ------------ no setters ------------

        public Piece piece {
            get { return _piece; }
        }

        // ------------ with setters ------------

        public Vector3 position {
            get { return _position; }
            set {
                _position = value;
                _gameObject.transform.position = value;
            }
        }

        public float rotation {
            get { return _rotation; }
            set {
                _rotation = EditorMath.wrapRotation(value, 360);
                _gameObject.transform.eulerAngles = EditorMath.set(_gameObject.transform.eulerAngles, x: null, y: _rotation, z: null);
            }
        }

        public bool flipped {
            get { return _flipped; }
            set {
                _flipped = value;
                _gameObject.transform.localScale = EditorMath.setFlip(_gameObject.transform.localScale, _flipped);
            }
        }

        public StationProperties stationProperties {
            get { return _stationProperties; }
            set {
                _stationProperties = value;
                // A null value is stored but leaves the clone's materials as they are.
                if (value == null) {
                    return;
                }
                Material[] materials = _piece.prefab.GetComponent<Station>().materials; // get prefab materials
                Renderer renderer = _gameObject.GetComponentInChildren<Renderer>(); // get renderer of clone
                Material[] themeMaterials = renderer.sharedMaterials; // set themematerials to copy of instance materials
                // One material slot gets the prefab Station's material at index type: slot 0 when
                // its current name contains "Variable", otherwise slot 1. For example, type 2 puts
                // materials[2] there, so type must be a valid index into that array.
                if (themeMaterials[0].name.Contains("Variable")) { // set new variable color coming in
                    themeMaterials[0] = materials[value.type];
                } else {
                    themeMaterials[1] = materials[value.type];
                }

                // sharedMaterials hands back a copy of the array, so the edited array has to be
                // assigned back for the change to show.
                renderer.sharedMaterials = themeMaterials; // set the instance materials to copy of changed prefab materials
            }
        }

        public WagonProperties wagonProperties {
            get { return _wagonProperties; }
            set { _wagonProperties = value; if (value == null) { return; } }
        }


        public GameObject gameObject {
            get { return _gameObject; }
        }

        public void setupEditorMode() {
            // Any previous clone is removed first, so repeated calls leave one clone.
            GameObject.Destroy(_gameObject);
            if (_piece.editorSubstitute != null) {
                _gameObject = GameObject.Instantiate(_piece.editorSubstitute);
            } else {
                _gameObject = GameObject.Instantiate(_piece.prefab);
            }

            // A new station gets default properties: type 0, with only type-0 passengers
            // generated. An existing one is reassigned so the fresh clone gets its materials
            // again.
            if (piece.type == PieceType.station) {
                if (stationProperties == null) {
                    stationProperties = new StationProperties();
                } else {
                    // trigger stationProperties setter to reload materials
                    stationProperties = stationProperties;
                }
            }

            EditorSubstitueCollider editorSubstitueCollider = _gameObject.GetComponent<EditorSubstitueCollider>();
            // With EditorSubstitueCollider, only the root goes on the PieceInstance layer.
            // Otherwise each child with a MeshRenderer or SkinnedMeshRenderer gets that layer and
            // a convex trigger MeshCollider.
            if (editorSubstitueCollider != null) {
                _gameObject.layer = LayerMask.NameToLayer("PieceInstance");
            } else {
                Transform[] transforms = _gameObject.GetComponentsInChildren<Transform>();
                foreach (Transform item in transforms) {
                    if (item.GetComponent<MeshRenderer>() == null && item.GetComponent<SkinnedMeshRenderer>() == null) {
                        continue;
                    }
                    item.gameObject.layer = LayerMask.NameToLayer("PieceInstance");
                    try {
                        MeshCollider collider = item.gameObject.AddComponent<MeshCollider>();
                        collider.convex = true;
                        collider.isTrigger = true;
                        collider.inflateMesh = true;
                        collider.skinWidth = 0.01f;

                    } catch (System.Exception) {
                        Debug.Log("Couldn't do mesh collider, doing box instead");
                        if (item.GetComponent<MeshCollider>() != null) {
                            GameObject.Destroy(item.GetComponent<MeshCollider>());
                        }
                        BoxCollider boxCollider = item.gameObject.AddComponent<BoxCollider>();
                        boxCollider.isTrigger = true;
                    }

                }
            }

            // A fresh clone starts at the prefab's transform, so the stored position, rotation and
            // flip are applied to it.
            updateTransform();


        }

        public void setupPlayMode() {
            // DestroyImmediate removes the editor clone and its trigger colliders at once, before
            // the play clone is made, instead of at the end of the frame.
            GameObject.DestroyImmediate(_gameObject);
            // Play mode uses the real prefab, not the editor substitute.
            _gameObject = GameObject.Instantiate(_piece.prefab);
            if (piece.type == PieceType.station) {
                // _stationProperties must not be null here; setupEditorMode fills it in for
                // stations. Its values are copied onto the Station, which starts with no
                // passengers.
                Station station = _gameObject.GetComponent<Station>();
                station.type = _stationProperties.type;
                station.generateType0 = _stationProperties.generateType0;
                station.generateType1 = _stationProperties.generateType1;
                station.generateType2 = _stationProperties.generateType2;
                station.generateType3 = _stationProperties.generateType3;
                station.initialPassengers = 0;
            }
            if (piece.type == PieceType.train) {
                // Trains are set running on entering play.
                Train train = _gameObject.GetComponentInChildren<Train>();
                train.stopped = false;
            }

            updateTransform();
        }

        private void updateTransform() {
            _gameObject.transform.position = _position;
            _gameObject.transform.eulerAngles = EditorMath.set(_gameObject.transform.eulerAngles, x: null, y: _rotation, z: null);
            _gameObject.transform.localScale = EditorMath.setFlip(_gameObject.transform.localScale, _flipped);
        }

        public void delete() {
            GameObject.Destroy(_gameObject);
        }

    }
}
