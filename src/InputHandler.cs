/*
 * Turns mouse or first-touch drags into camera pans and short presses into selections, and also
 * pans from WASD or arrow keys. A press records a start point, and once the pointer moves more
 * than 20 pixels from it the press becomes a pan. A pan moves the camera's parent by a world
 * distance scaled from zoomLevel and screen size, and the EventSystem is switched off through the
 * isPanning property while it lasts. A release without a pan calls select, which ignores UI hits
 * and raycasts the physics layer for an Interactable. startBlockingInteractions hands out ids, and
 * input stays off until every id has been returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputHandler : MonoBehaviour
{
    public bool interactionEnabled = true;
    public bool movementEnabled = true;
    public bool selectEnabled = true;

    public LayerMask layer;
    [SerializeField]
    private bool dragOnlyX = false;

    /// <summary>
    /// Pointer position at the previous pan step. Deltas are taken from it, so each frame moves
    /// only by the new motion.
    /// </summary>
    private Vector2? panPosition;
    // the starting position for panning the camera; if it doesn't change a lot,
    // we don't move the camera, just select what was there
    private Vector2? panStart;
    // how far have we panned?
    private float deltaMag;
    // did we determine that we are panning?
    private bool _isPanning;
    /// <summary>
    /// Setting this also turns the EventSystem off while panning and back on afterwards.
    /// </summary>
    private bool isPanning
    {
        get { return _isPanning; }
        set
        {
            _isPanning = value;

            // eventSystem is assigned in Start, so a set before then changes only the flag.
            if (eventSystem != null)
            {
                eventSystem.enabled = !_isPanning;
            }
        }
    }

    [HideInInspector]
    public bool hasZoomed;
    public int maxZoom = 12;
    public float zoomLevel;
    public Vector2 bounds;

    [NonSerialized]
    private EventSystem eventSystem;
    
    private void Awake()
    {
        // Initial value is the orthographic size, half the view height in world units, which the
        // pan scaling relies on.
        zoomLevel = GetComponent<Camera>().orthographicSize;
    }

    private void Start()
    {
        // Requires an object named "EventSystem" with that component.
        eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
    }

    private void Update()
    {
        // While blocked, Update skips all input, the keyboard included.
        if (!interactionEnabled)
        {
            // The field, not the property, so a block that turned the event system off stays.
            _isPanning = false;

            return;
        }

        Vector2? position = null;

        // Mouse takes priority over touch, and only the first touch is read.
        if (Input.GetMouseButton(0))
        {
            position = Input.mousePosition;
        }
        else if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            position = touch.position;
        }

        if (position != null)
        {
            // panStart is set once per press and cleared on release.
            if (panStart == null)
            {
                panStart = position.Value;
                panPosition = panStart;
            }

            // Measured from the press start rather than the last frame, so slow drags still cross
            // the 20-pixel threshold.
            deltaMag = (position.Value - panStart.Value).magnitude;

            if (!isPanning && movementEnabled && deltaMag > 20)
            {
                isPanning = true;
            }

            if (isPanning)
            {
                Vector2 delta = position.Value - panPosition.Value;

                // Pixels become world units as a fraction of screen height times the full view
                // height: 108 px on a 1080 px screen at zoomLevel 5 gives 0.1 × 10 = 1 unit.
                float panY = (delta.y / Screen.height) * zoomLevel * 2;
                // Divided by the cosine of the camera's tilt away from straight down. At x
                // rotation 60 the tilt is 30°, cos is about 0.866, and 1 unit becomes about 1.155.
                float panYPerspectiveCorrected = panY / Mathf.Cos((90 - Camera.main.transform.eulerAngles.x) * Mathf.Deg2Rad);

                float aspectRatio = (float)Screen.width / (float)Screen.height;

                // Uses the same scale times the aspect ratio, so a full-screen-width drag moves
                // one view width.
                float panX = (delta.x / Screen.width) * (zoomLevel * 2 * aspectRatio);
                if (!dragOnlyX)
                {
                    // Negated so the view follows the pointer while the camera's parent moves the
                    // opposite way.
                    transform.parent.Translate(-panX, 0, -panYPerspectiveCorrected, Space.World);
                }
                else
                {
                    // Moves only along the parent's own x axis, ignoring vertical drag.
                    transform.parent.Translate(panX, 0, 0, Space.Self);
                }

                panPosition = position;
                hasZoomed = true;
                isPanning = true;
            }
        }
        else
        {
            // A release counts as a tap only if no pan began. With movement disabled, even a long
            // drag ends as a tap, because isPanning never turned true.
            if (panStart != null && !isPanning)
            {
                select(panStart.Value);
            }

            // Set through the property, which re-enables the EventSystem.
            isPanning = false;
            panStart = null;
        }

        // keyboard supports the same controls, just drag the camera along
        if (movementEnabled)
        {
            // 12 px per frame for each held key, fed through the same conversion as dragging.
            // After the negation in Translate, W moves the parent towards +z and A towards -x.
            Vector2 delta = new Vector2(0, 0);

            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
            {
                delta.y -= 12;
            }

            if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
            {
                delta.y += 12;
            }

            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
            {
                delta.x += 12;
            }

            if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
            {
                delta.x -= 12;
            }

            float panY = (delta.y / Screen.height) * zoomLevel * 2;
            float panYPerspectiveCorrected = panY / Mathf.Cos((90 - Camera.main.transform.eulerAngles.x) * Mathf.Deg2Rad);

            float aspectRatio = (float)Screen.width / (float)Screen.height;

            float panX = (delta.x / Screen.width) * (zoomLevel * 2 * aspectRatio);
            if (!dragOnlyX)
            {
                transform.parent.Translate(-panX, 0, -panYPerspectiveCorrected, Space.World);
            }
            else
            {
                transform.parent.Translate(panX, 0, 0, Space.Self);
            }
        }
    }

    private void select(Vector2 position)
    {
        if (!selectEnabled)
        {
            return;
        }

        Vector3 touchPosition;
        GameObject selected = objectUnderCursor(Input.mousePosition, out touchPosition);
        if (selected == null)
        {
            // sometimes it hits UI objects that don't even have a collider
            return;
        }

        // The handler is looked up only on the hit collider's own object.
        Interactable interaction = selected.GetComponent<Interactable>();

        if (interaction == null)
        {
            Debug.Log("Selected object has no handler", selected.gameObject);
            return;
        }

        interaction.interact(touchPosition);
    }

    public GameObject objectUnderCursor(Vector2 position, out Vector3 touchPosition)
    {
        touchPosition = Vector3.zero;
        // A missing or disabled EventSystem, as during a pan or a block, yields no object.
        if (EventSystem.current == null || !EventSystem.current.enabled)
        {
            return null;
        }

        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = position;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, raycastResults);

        // Any UI hit under the pointer wins, and the world raycast is skipped.
        if (raycastResults.Count > 0)
        {
            return null;
        }

        RaycastHit hit;
        Ray ray = GetComponent<Camera>().ScreenPointToRay(position);

        // Ray limited to 1000 units and to the layer mask.
        if (Physics.Raycast(ray, out hit, 1000, layer))
        {
            touchPosition = hit.point;
            return hit.collider.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Ids of blocks still outstanding. Interaction resumes only when the list empties.
    /// </summary>
    private List<int> interactionBlockers = new List<int>();
    public int startBlockingInteractions()
    {
        // Random id from 1 to 999999. List.Remove drops one matching entry per call, so each start
        // needs its own stop.
        int id = UnityEngine.Random.Range(1, 1000000);
        interactionBlockers.Add(id);
        interactionEnabled = false;
        eventSystem.enabled = false;
        return id;
    }

    public void stopBlockingInteractions(int id)
    {
        // An id not in the list removes nothing, but if the list is then empty, interaction is
        // re-enabled anyway.
        interactionBlockers.Remove(id);
        if (interactionBlockers.Count == 0)
        {
            interactionEnabled = true;
            eventSystem.enabled = true;
        }
    }
}
