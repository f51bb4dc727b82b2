/*
 * Drives the editor's input each frame in one of three modes, checked in this order in Update:
 * delete mode, placing the selected piece, or interacting with placed pieces. Deleting removes the
 * piece under the bulldozer on click or drag, together with trains attached to a track or cars
 * attached to a road. Placing previews the selected piece at the mouse, snapped through the train,
 * car or track placement helpers. It shows an error cursor where the spot is invalid and adds the
 * piece on a click release that was not a drag. Otherwise clicks on pieces that have an
 * interaction go to the InteractionManager. The level is fetched through getCustomLevelFunction,
 * which must be assigned before Update runs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LevelEditor
{
    /// <summary>
    /// Handles all input logic for editor
    /// </summary>
    [RequireComponent(typeof(InteractionManager))]
    [RequireComponent(typeof(EditorOutline))]
    [RequireComponent(typeof(EditorMouse))]
    [RequireComponent(typeof(EditorCursor))]
    public class EditorInput : MonoBehaviour
    {
        [SerializeField]
        private InteractionManager interactionManager;
        [SerializeField]
        private EditorOutline outline;
        [SerializeField]
        private EditorMouse mouse;
        [SerializeField]
        private EditorCursor cursor;

        [SerializeField]
        private TrainPlacement trainPlacement;
        [SerializeField]
        private TrackPlacement trackPlacement;
        [SerializeField]
        private CarPlacement carPlacement;
        [SerializeField]
        private InputHandler inputHandler;


        /// <summary>
        /// Sibling components come from this GameObject, where the RequireComponent attributes
        /// guarantee they exist. The placement scripts and input handler are searched for across
        /// the scene, and an error is logged for each one not found.
        /// </summary>
        private void OnValidate()
        {
            if (outline == null)
            {
                outline = GetComponent<EditorOutline>();
            }
            if (mouse == null)
            {
                mouse = GetComponent<EditorMouse>();
            }
            if (interactionManager == null)
            {
                interactionManager = GetComponent<InteractionManager>();
            }
            if (cursor == null)
            {
                cursor = GetComponent<EditorCursor>();
            }

            if (trainPlacement == null)
            {
                trainPlacement = FindObjectOfType<TrainPlacement>();
                if (trainPlacement == null)
                {
                    Debug.LogError("No trainPlacement script in scene!", this);
                }
            }
            if (trackPlacement == null)
            {
                trackPlacement = FindObjectOfType<TrackPlacement>();
                if (trackPlacement == null)
                {
                    Debug.LogError("No trackPlacement script in scene!", this);
                }
            }
            if (carPlacement == null)
            {
                carPlacement = FindObjectOfType<CarPlacement>();
                if (carPlacement == null)
                {
                    Debug.LogError("No carPlacement script in scene!", this);
                }
            }
            if (inputHandler == null)
            {
                inputHandler = FindObjectOfType<InputHandler>();
                if (inputHandler == null)
                {
                    Debug.LogError("No inputHandler script in scene!", this);
                }
            }
        }

        /// <summary>
        /// A non-null selection means placement mode, unless delete mode is on, because Update
        /// checks delete mode first.
        /// </summary>
        private Piece selectedPiece;
        public Piece SelectedPiece
        {
            get => selectedPiece;
            set => selectedPiece = value;
        }

        /// <summary>
        /// Rotation in degrees about Y. It is reset to 0 whenever a new piece is chosen and stepped
        /// by 90 degrees in rotatePiece.
        /// </summary>
        private float currentRotation = 0f;

        private bool flippedPiece = false;

        private bool deleteMode = false;

        /// <summary>
        /// Called several times per frame to reach the level and its placedPieces list.
        /// </summary>
        public System.Func<CustomLevel> getCustomLevelFunction;

        /// <summary>
        /// Both events are invoked without a null check, so a handler must be subscribed before any
        /// piece is placed or removed.
        /// </summary>
        public event System.Action<PieceInstance> onPiecePlaced;
        public event System.Action<PieceInstance> onPieceRemoved;

        /// <summary>
        /// Acts only on a real change, e.g. setDeleteMode(true) while already deleting does
        /// nothing, so the bulldozer cursor is not rebuilt.
        /// </summary>
        public void setDeleteMode(bool delete)
        {
            if (deleteMode && !delete)
            {
                disableDeleteMode();
            }
            else if (!deleteMode && delete)
            {
                setDeleteMode();
            }
        }

        public void toggleDeleteMode()
        {
            if (deleteMode)
            {
                disableDeleteMode();
            }
            else
            {
                setDeleteMode();
            }
        }

        /// <summary>
        /// The selected piece is kept. After delete mode ends, the cursor is gone, so the placement
        /// branch in Update finds no cursor object and recreates the piece preview.
        /// </summary>
        private void setDeleteMode()
        {
            deleteMode = true;

            cursor.setDeleteCursor();

            inputHandler.movementEnabled = false;
            interactionManager.stopInteraction();
        }

        private void disableDeleteMode()
        {
            cursor.removeCursor();
            outline.removeOutline();

            inputHandler.movementEnabled = true;

            deleteMode = false;
        }

        /// <summary>
        /// Leaves delete mode first so its cursor and outline are cleared before the piece preview
        /// is created.
        /// </summary>
        public void setPiece(Piece piece, bool flipped = false)
        {
            if (deleteMode)
            {
                disableDeleteMode();
            }

            SelectedPiece = piece;
            flippedPiece = flipped;

            cursor.setPieceAsCursor(piece, flipped);
            currentRotation = 0f;

            interactionManager.stopInteraction();
        }

        public void removePiece()
        {
            cursor.removeCursor();
            SelectedPiece = null;
        }

        /// <summary>
        /// Clears interaction, delete mode and selection so the editor comes back with no cursor or
        /// outline left over.
        /// </summary>
        private void OnDisable()
        {
            interactionManager.stopInteraction();
            if (deleteMode) { disableDeleteMode(); }
            if (SelectedPiece) { removePiece(); }
        }

        private void Update()
        {
            if (deleteMode)
            {
                // track mouse to cursor
                Vector3? position = mouse.findPositionOnPlane(Input.mousePosition, false);
                // A null position means the ray missed the editor plane; the bulldozer then stays
                // where it last was.
                if (position != null)
                {
                    cursor.moveCursor(position.Value, 0f);
                }

                // early return
                // if there's no pieces, skip
                if (!getCustomLevelFunction().placedPieces.Any()) { return; }
                // if mouse over ui, return
                if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) { return; }

                PieceInstance instace = mouse.findInstanceUnderCursor(Input.mousePosition, getCustomLevelFunction().placedPieces);

                if (instace != null)
                {
                    outline.outlineObject(instace.gameObject, EditorOutline.OutlineType.deletion);

                    // Removal happens on the press, or on every frame the button is held during a
                    // drag, so one sweep can delete several pieces.
                    if (Input.GetMouseButtonDown(0) || (Input.GetMouseButton(0) && mouse.isMouseDragging))
                    {
                        // Trains attached to a track, and cars attached to a road, are removed and
                        // reported before the piece itself.
                        if (instace.piece.type == PieceType.track)
                        {
                            var otherTrains = TrainPlacement.findAttachedTrains(instace, getCustomLevelFunction());
                            foreach (var otherInstance in otherTrains)
                            {
                                getCustomLevelFunction().removePlacedPiece(otherInstance);
                                onPieceRemoved(otherInstance);
                            }
                        }
                        if (instace.piece.type == PieceType.road)
                        {
                            var otherCars = CarPlacement.findAttachedCars(instace, getCustomLevelFunction());
                            foreach (var car in otherCars)
                            {
                                getCustomLevelFunction().removePlacedPiece(car);
                                onPieceRemoved(car);
                            }
                        }

                        getCustomLevelFunction().removePlacedPiece(instace);
                        onPieceRemoved(instace);
                    }
                }
                else
                {
                    outline.removeOutline();
                }

                // Returning here keeps placement and interaction from running while deleting, even
                // if a piece is still selected.
                return;
            }

            if (SelectedPiece != null)
            {
                // With snap on, X and Z are floored to the 0.5 grid and Y is set to 0, e.g. (1.3,
                // 0.2, -0.2) becomes (1.0, 0, -0.5).
                Vector3? position = mouse.findPositionOnPlane(Input.mousePosition, SelectedPiece.snap);
                if (position != null)
                {
                    // Returning here over UI also skips the right-click rotation check below.
                    if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) { return; }

                    Vector3 foundPosition = position.Value;

                    var placable = true;

                    // Also true after an error frame: hasCursorObject() returns false for an error
                    // cursor, so a normal preview is built again.
                    if (!cursor.hasCursorObject())
                    {
                        cursor.setPieceAsCursor(SelectedPiece, flippedPiece);
                    }
                    cursor.moveCursor(foundPosition, currentRotation);

                    // Trains and cars are validated at the raw position and, if valid, their
                    // preview model is snapped by the placement helper.
                    if (SelectedPiece.type == PieceType.train)
                    {
                        if (!trainPlacement.canPlaceTrain(SelectedPiece, foundPosition, currentRotation))
                        {
                            placable = false;
                        }
                        else
                        {
                            trainPlacement.snapTrainModel(SelectedPiece, foundPosition, currentRotation, cursor.cursorObject);
                        }
                    }
                    else if (SelectedPiece.type == PieceType.car)
                    {
                        if (!carPlacement.canPlaceCar(SelectedPiece, foundPosition, currentRotation))
                        {
                            placable = false;
                        }
                        else
                        {
                            carPlacement.snapCarModel(SelectedPiece, foundPosition, currentRotation, cursor.cursorObject);
                        }
                    }
                    else if (SelectedPiece.type == PieceType.track || SelectedPiece.type == PieceType.trackSwitch || SelectedPiece.type == PieceType.road)
                    {
                        // Track-like pieces take their final position from snapTrackToTrack, and
                        // validity is then checked at that snapped position rather than the raw
                        // mouse point.
                        cursor.cursorObject.SetActive(false);
                        foundPosition = trackPlacement.snapTrackToTrack(SelectedPiece, foundPosition, currentRotation, flippedPiece);
                        cursor.cursorObject.SetActive(true);
                        cursor.moveCursor(foundPosition, currentRotation);

                        if (!trackPlacement.canPlaceTrack(SelectedPiece, foundPosition, currentRotation, flippedPiece))
                        {
                            placable = false;
                        }
                    }

                    // Applies to every piece type: the same piece with the same position, rotation
                    // and flip already in the level blocks placement.
                    if (PiecePlacement.isPieceDuplicatePlacement(getCustomLevelFunction().placedPieces, SelectedPiece, foundPosition, currentRotation, flippedPiece))
                    {
                        placable = false;
                    }

                    // While the spot stays invalid, the preview is destroyed and instantiated
                    // again every frame: rebuilt as normal above, then replaced by the error
                    // cursor here.
                    if (!placable)
                    {
                        cursor.setpieceAsErrorCursor(SelectedPiece, flippedPiece);
                        // The error cursor sits at the unsnapped mouse point. The same ray hit the
                        // plane a moment earlier this frame, so Value is expected to be present.
                        cursor.moveCursor(mouse.findPositionOnPlane(Input.mousePosition, false).Value, currentRotation);
                    }
                    else if (Input.GetMouseButtonUp(0) && !mouse.isMouseDragging)
                    {
                        cursor.cursorObject.SetActive(false);
                        if (SelectedPiece.type == PieceType.train)
                        {
                            var pieceInstance = trainPlacement.placeTrain(SelectedPiece, foundPosition, currentRotation, getCustomLevelFunction());
                            onPiecePlaced(pieceInstance);

                        }
                        else if (SelectedPiece.type == PieceType.car)
                        {
                            var pieceInstance = carPlacement.placeCar(SelectedPiece, foundPosition, currentRotation, getCustomLevelFunction());
                            onPiecePlaced(pieceInstance);
                        }
                        else
                        {
                            // Pieces other than trains and cars become a plain PieceInstance
                            // carrying the current position, rotation and flip, and are added
                            // straight to the level.
                            var pieceInstance = new PieceInstance(SelectedPiece)
                            {
                                position = foundPosition,
                                rotation = currentRotation,
                                flipped = flippedPiece
                            };

                            getCustomLevelFunction().placePiece(pieceInstance);
                            onPiecePlaced(pieceInstance);
                        }

                        cursor.cursorObject.SetActive(true);

                    }
                }

                // Right click rotates the selection whether or not the mouse is over the plane.
                if (Input.GetMouseButtonDown(1))
                {
                    rotatePiece();
                }

                return;
            }


            // Interaction mode: nothing selected and not deleting.
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) { return; }

            PieceInstance instance = mouse.findInstanceUnderCursor(Input.mousePosition, getCustomLevelFunction().placedPieces);

            if (instance != null)
            {
                if (interactionManager.hasInteraction(instance.piece.type))
                {
                    outline.outlineObject(instance.gameObject, EditorOutline.OutlineType.interaction);
                    if (Input.GetMouseButtonUp(0) && !mouse.isMouseDragging)
                    {
                        interactionManager.interact(instance, Input.mousePosition);
                    }
                }
            }
            else
            {
                outline.removeOutline();

                // Pressing on empty space ends any running interaction.
                if (Input.GetMouseButtonDown(0))
                {
                    interactionManager.stopInteraction();
                }

            }

        }

        /// <summary>
        /// Symmetrical pieces wrap at 180 and cycle 0, 90, 0, 90; others cycle 0, 90, 180, 270, 0.
        /// </summary>
        private void rotatePiece()
        {
            currentRotation = EditorMath.wrapRotation(currentRotation + 90f, SelectedPiece.symmetrical ? 180f : 360f);
        }

    }
}
