/*
 * Wires the level editor together and switches it between editing and playing a level. On Start it
 * links UI and input events to input, audio, particles and the tracks manager, then loads the
 * auto-saved level or a new one. Assigning level destroys the previous one and hands the new one
 * to the tracks manager and auto-save. setPlayMode either clears the editor tracks and spawns a
 * LevelController, or destroys it and restores editing; it resets the camera position both ways.
 */
using UnityEngine;
using System;
using System.Collections;

using UnityEngine.SceneManagement;


namespace LevelEditor {
    public class EditorController : MonoBehaviour {
        [SerializeField]
        LevelController levelControlPrefab = null;

        [SerializeField, Space]
        LevelEditorUI editorUI = null;
        [SerializeField]
        EditorInput input = null;
        [SerializeField]
        EditorTracksManager tracksManager = null;
        [SerializeField]
        EditorAudio editorAudio = null;
        [SerializeField]
        EditorParticles editorParticles = null;
        [SerializeField]
        AutoSave autoSave = null;

        [SerializeField, Space]
        InputHandler inputHandler = null;
        [SerializeField]
        OutlineObjectUnderCursor outlineUnderCursor = null;
        [SerializeField]
        CameraHandler cameraHandler = null;

        public event Action<Boolean> onPlayModeChange;

        private CustomLevel _level;
        /// <summary>
        /// Every level swap goes through this setter, so the old level's objects are destroyed and
        /// tracksManager and autoSave always follow the current level.
        /// </summary>
        public CustomLevel level {
            get {
                return this._level;
            }
            set {
                if(this._level != null) {
                    this._level.destroy();
                }
                this._level = value;
                this.tracksManager.setPieces(value.placedPieces);
                this.autoSave.setLevel(value);
            }
        }

        private Boolean _inPlayMode;
        public Boolean inPlayMode {
            get {
                return this._inPlayMode;
            }
        }

        GameObject crashContainer;

        /// <summary>
        /// In the editor, each unassigned reference is looked up in the scene, and an error is
        /// logged when none is found.
        /// </summary>
        void OnValidate() {
            if(editorUI == null) {
                editorUI = FindObjectOfType<LevelEditorUI>();
                if(editorUI == null) {
                    Debug.LogError("No EditorUI in scene!",this);
                }
            }
            if(input == null) {
                input = FindObjectOfType<EditorInput>();
                if(input == null) {
                    Debug.LogError("No EditorInput in scene!",this);
                }
            }
            if(tracksManager == null) {
                tracksManager = FindObjectOfType<EditorTracksManager>();
                if(tracksManager == null) {
                    Debug.LogError("No tracksManager script in scene!",this);
                }
            }
            if(editorAudio == null) {
                editorAudio = FindObjectOfType<EditorAudio>();
                if(editorAudio == null) {
                    Debug.LogError("No editorAudio script in scene!",this);
                }
            }
            if(editorParticles == null) {
                editorParticles = FindObjectOfType<EditorParticles>();
                if(editorParticles == null) {
                    Debug.LogError("No editorAudio script in scene!",this);
                }
            }
            if(inputHandler == null) {
                inputHandler = FindObjectOfType<InputHandler>();
                if(inputHandler == null) {
                    Debug.LogError("No inputHandler script in scene!",this);
                }
            }
            if(outlineUnderCursor == null) {
                outlineUnderCursor = FindObjectOfType<OutlineObjectUnderCursor>();
                if(outlineUnderCursor == null) {
                    Debug.LogError("No outlineObjectUnderCursor script in scene!",this);
                }
            }
            if(cameraHandler == null) {
                cameraHandler = FindObjectOfType<CameraHandler>();
                if(cameraHandler == null) {
                    Debug.LogError("No cameraHandler script in scene!",this);
                }
            }
            if(autoSave == null) {
                autoSave = FindObjectOfType<AutoSave>();
                if(autoSave == null) {
                    Debug.LogError("No autoSave script in scene!",this);
                }
            }
        }

        void Start() {
            setupCallbacks();
            outlineUnderCursor.enabled = false;
            // The camera parent's starting position, restored on every mode switch.
            origCamPosition = Camera.main.transform.parent.position;
            inputHandler.hasZoomed = true;
            inputHandler.selectEnabled = false;

            // Auto-saved work is restored when present; otherwise the editor opens an empty level.
            CustomLevel autoSavedLevel = autoSave.getPersistentLevel();
            if(autoSavedLevel != null) {
                level = autoSavedLevel;
            } else {
                level = new CustomLevel();
            }
        }

        void setupCallbacks() {
            // The lambdas read level at call time, so UI and input see the current level after a
            // load or a new level.
            editorUI.getCustomLevelFunction = () => level;
            input.getCustomLevelFunction = () => level;

            editorUI.onPlayModeToggle += setPlayMode;
            // A null piece clears the input's piece; otherwise it becomes the piece to place, with
            // its flip state.
            editorUI.onPieceSelected += (Piece piece,Boolean flipped) => {
                if(piece == null) {
                    input.removePiece();
                } else {
                    input.setPiece(piece,flipped);
                }
            };
            editorUI.onDeleteSelected += input.toggleDeleteMode;
            editorUI.onLevelLoaded += (CustomLevel newLevel) => {
                level = newLevel;
            };
            editorUI.onNewLevel += () => {
                level = new CustomLevel();
            };

            // Each placed or removed piece triggers sound, particles and a tracks manager update,
            // in subscription order.
            input.onPiecePlaced += editorAudio.playBuildSound;
            input.onPieceRemoved += editorAudio.playDemolishSound;

            input.onPiecePlaced += instance => editorParticles.makeParticles(EditorParticles.Type.build,instance.position);
            input.onPieceRemoved += instance => editorParticles.makeParticles(EditorParticles.Type.demolish,instance.position);

            input.onPiecePlaced += tracksManager.addPiece;
            input.onPieceRemoved += tracksManager.removePiece;
        }

        Vector3 origCamPosition;

        /// <summary>
        /// Leaving play destroys the LevelController and crash container and returns pieces to
        /// editor form; entering play does the reverse. onPlayModeChange is raised afterwards with
        /// the new mode.
        /// </summary>
        private void setPlayMode(Boolean playMode) {
            _inPlayMode = playMode;
            if(!_inPlayMode) {
                // levelControl is only set on entering play, so leaving needs play mode to have
                // been entered first.
                Destroy(levelControl.gameObject);
                levelControl = null;
                Wagon.crashParent = null;
                Destroy(crashContainer);

                outlineUnderCursor.enabled = false;
                Camera.main.GetComponent<CameraHandler>().stopFollowing();
                inputHandler.hasZoomed = true;

                Camera.main.transform.parent.position = origCamPosition;

                inputHandler.selectEnabled = false;
                level.toEditorMode();
                // The tracks manager gets the level's pieces again once they are back in editor
                // form.
                this.tracksManager.setPieces(this._level.placedPieces);
            } else {
                // Editor track objects are cleared before the pieces switch to play setup.
                tracksManager.clearPieces();
                // Wagon.crashParent points at a fresh container that leaving play mode destroys
                // along with its children.
                crashContainer = new GameObject("Crash Container");
                Wagon.crashParent = crashContainer.transform;
                level.toPlayMode();
                levelControl = Instantiate(levelControlPrefab);

                outlineUnderCursor.enabled = true;
                inputHandler.hasZoomed = true;
                Camera.main.transform.parent.position = origCamPosition;

                inputHandler.selectEnabled = true;
                // The controller's lookup and level data (name, time limit, passenger target) are
                // set before it is activated below.
                levelControl.findStationsCarsAndTrains();
                levelControl.setLevelData(_level.properties.name,_level.properties.timeLimit,_level.properties.passengerTarget);


                var canvas = levelControl.GetComponentInChildren<GameCanvas>();
                // Listeners already on the canvas events are removed, so only the two added below
                // run.
                canvas.didRetry.RemoveAllListeners();
                canvas.didReturn.RemoveAllListeners();

                canvas.didReturn.AddListener(() => {
                    editorUI.playButtonPressed();
                });

                canvas.didRetry.AddListener(() => {
                    // Retry drops its own listeners first so further presses do nothing, then
                    // restarts through restartRoutine.
                    canvas.didRetry.RemoveAllListeners();
                    StartCoroutine(restartRoutine());
                });

                levelControl.gameObject.SetActive(true);

                var audioHandler = levelControl.GetComponentInChildren<AudioHandler>();
                audioHandler.playMusic(level.theme.music,looping: true);
                // Objects tagged Music, if any, follow the sound setting.
                var musics = GameObject.FindGameObjectsWithTag("Music");
                foreach(var musicObject in musics) {
                    var musicAS = musicObject.GetComponent<AudioSource>();
                    musicAS.enabled = Preferences.soundsEnabled == Preferences.SoundSetting.on;
                }
            }

            if(onPlayModeChange != null) {
                onPlayModeChange(_inPlayMode);
            }
        }

        LevelController levelControl;

        /// <summary>
        /// Leaves and re-enters play mode with a frame end in between, so objects destroyed by the
        /// first call are gone before the second builds a new play session.
        /// </summary>
        IEnumerator restartRoutine() {
            setPlayMode(false);
            yield return new WaitForEndOfFrame();
            setPlayMode(true);
        }
    }
}
