/*
 * Turns screen mouse positions into editor results by raycasting from the assigned camera against
 * two layers. Hits on the EditorPlane layer give a world point, optionally snapped to the grid.
 * Hits on the PieceInstance layer give the placed piece whose object contains the hit collider. It
 * also tracks whether the current left-button press has become a drag, which EditorInput uses to
 * tell clicks from drags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor
{
    public class EditorMouse : MonoBehaviour
    {
        [SerializeField]
        private Camera camera;

        private int planeLayer;
        private int instanceLayer;

        private Vector2 _clickStart;
        public Vector2 clickStart => _clickStart;
        private bool _isMouseDragging;
        /// <summary>
        /// The getter re-runs the check, so the value is current even when read before this
        /// component's Update in a frame.
        /// </summary>
        public bool isMouseDragging
        {
            get
            {
                checkMouseDrag();
                return _isMouseDragging;
            }
        }

        private void OnValidate()
        {
            if (camera == null)
            {
                camera = Camera.main;
            }
        }

        private void Awake()
        {
            planeLayer = 1 << LayerMask.NameToLayer("EditorPlane");
            instanceLayer = 1 << LayerMask.NameToLayer("PieceInstance");
        }

        private void Update()
        {
            checkMouseDrag();
        }
        const float dragThreshold = 5f;

        /// <summary>
        /// Resets the drag detector to allow the player to try dragging
        /// Or to reset after letting the player drag without clicking at first
        /// </summary>
        private void checkMouseDrag()
        {
            // A new press clears the drag flag and records where it started.
            if (Input.GetMouseButtonDown(0))
            {
                _isMouseDragging = false;
                _clickStart = Input.mousePosition;
            }
            // More than 5 pixels from the start while held counts as a drag. For a press at (100,
            // 100), (103, 104) is exactly 5 and is not a drag, while (104, 104) is about 5.66 and
            // is. The flag stays set after release until the next press, so the release frame
            // still reads as a drag.
            if (Input.GetMouseButton(0) && Vector2.Distance(Input.mousePosition, _clickStart) > dragThreshold)
            {
                _isMouseDragging = true;
            }
        }

        /// <summary>
        /// Takes a Vector2 and finds the Vector3 where the mouse is on the plane
        /// </summary>
        public Vector3? findPositionOnPlane(Vector2 mousePosition, bool snap)
        {
            Ray cameraRay = camera.ScreenPointToRay(mousePosition);
            // Returns null when the ray hits nothing on the plane layer.
            if (Physics.Raycast(cameraRay, out RaycastHit hit, float.PositiveInfinity, planeLayer))
            {
                Vector3 foundPosition = hit.point;
                if (snap)
                {
                    foundPosition = foundPosition.snapVectorToGrid();
                }

                return foundPosition;
            }
            return null;
        }

        public PieceInstance findInstanceUnderCursor(Vector2 mousePosition, List<PieceInstance> instances)
        {
            Ray cameraRay = camera.ScreenPointToRay(mousePosition);

            if (Physics.Raycast(cameraRay, out RaycastHit hit, float.PositiveInfinity, instanceLayer))
            {
                GameObject hitObject = hit.collider.gameObject;

                // Picks the first listed instance whose object is the hit object or one of its
                // ancestors. A hit on a collider outside every listed instance gives null.
                return instances.Find(instance => hitObject.transform.IsChildOf(instance.gameObject.transform));
            }
            return null;
        }

    }

}
