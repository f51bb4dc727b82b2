/*
 * Keeps one preview object under this transform that follows the mouse. In delete mode it is a
 * bulldozer prefab instance; otherwise it is a copy of a piece, using the piece's editor
 * substitute when one is set, with all its scripts disabled. Two flags record which mode is active
 * so that removeCursor can undo it: delete mode hides the system pointer, and error mode adds a
 * deletion-colored outline. Callers create a cursor with one of the set methods and then call
 * moveCursor every frame, which expects an object to exist.
 */
using UnityEngine;

namespace LevelEditor
{
    public class EditorCursor : MonoBehaviour
    {
        [SerializeField]
        private GameObject bulldozerPrefab;

        [Space]
        [SerializeField]
        private EditorOutline outline;

        /// <summary>
        /// Returns true if there's an active cursor object in the given error state
        /// </summary>
        public bool hasCursorObject(bool isErrorCursor = false)
        {
            // The error state must match as well. The default call returns false while an error
            // cursor is shown, and EditorInput relies on that to rebuild a normal preview.
            return _cursorObject != null && isErrorCursor == errorMode;
        }

        private GameObject _cursorObject;
        public GameObject cursorObject => _cursorObject;

        private bool deleteMode = false;
        private bool errorMode = false;

        private void OnValidate()
        {
            if (bulldozerPrefab == null)
            {
                Debug.Log("No bulldozer model prefab set", this);
            }

            if (outline == null)
            {
                outline = GetComponent<EditorOutline>();
            }
        }

        private void Update()
        {
            if (deleteMode)
            {
                // While deleting, the system pointer is shown only over UI, so buttons stay usable
                // while the bulldozer stands in for it over the scene.
                Cursor.visible = UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
            }
        }

        public void setDeleteCursor()
        {
            if (_cursorObject != null) { Destroy(_cursorObject); }

            _cursorObject = Instantiate(bulldozerPrefab, transform, false);
            deleteMode = true;
            Cursor.visible = false;
        }

        public void setPieceAsCursor(Piece piece, bool flipped = false)
        {
            removeCursor();

            _cursorObject = instantiatePiece(piece);

            // Disabling every MonoBehaviour in the copy keeps the piece's own behaviours from
            // updating while it is only a preview.
            foreach (var script in _cursorObject.GetComponentsInChildren<MonoBehaviour>())
            {
                script.enabled = false;
            }

            // Only X is touched. Flipped forces it negative and unflipped forces it positive, e.g.
            // a scale of (1, 1, 1) becomes (-1, 1, 1) when flipped.
            _cursorObject.transform.localScale = EditorMath.setFlip(_cursorObject.transform.localScale, flipped);
        }

        public void setpieceAsErrorCursor(Piece piece, bool flipped = false)
        {
            setPieceAsCursor(piece, flipped);
            // The flag is set after setPieceAsCursor because that call goes through removeCursor,
            // which clears errorMode.
            errorMode = true;
            outline.outlineObject(_cursorObject, EditorOutline.OutlineType.deletion);

        }

        private GameObject instantiatePiece(Piece piece)
        {
            if (piece.editorSubstitute != null)
            {
                return Instantiate(piece.editorSubstitute, transform, false);
            }
            return Instantiate(piece.prefab, transform, false);
        }

        public void removeCursor()
        {
            if (_cursorObject != null) { Destroy(_cursorObject); }
            // Each flag undoes only its own mode's side effect, so calling this with nothing shown
            // just resets state.
            if (errorMode)
            {
                outline.removeOutline();
                errorMode = false;
            }
            if (deleteMode)
            {
                Cursor.visible = true;
                deleteMode = false;
            }
        }

        /// <summary>
        /// Needs an existing cursor object. Only the Y Euler angle is replaced; X and Z keep their
        /// current values.
        /// </summary>
        public void moveCursor(Vector3 position, float rotation)
        {
            _cursorObject.transform.position = position;
            _cursorObject.transform.eulerAngles = _cursorObject.transform.eulerAngles.set(y: rotation);
        }

    }

}
