/*
 * Drives an orthographic camera mounted under a rig: the parent's position pans the view, and zoom
 * sets both the orthographic size and the camera's distance along its own z axis. While a follow
 * target is set, LateUpdate eases rig and zoom toward it and can lock player input; otherwise zoom
 * tracks the InputHandler and the rig can ease home. The rig is clamped to the x and z bounds
 * every frame.
 */
using UnityEngine;

public class CameraHandler : MonoBehaviour
{
    public float followTime = 3, followSpeed = 1, followZoom = 6;
    public bool resetAfterFollow = true, disableInteractionOnFollow = true;
    public bool constrainToBounds = true;
    public float closeness = 6f;
    public GameObject following;
    private GameObject followLocked;
    public bool disableMovementOnFollow = false;

    public float minX, minZ, maxX, maxZ;

    public float? overrideShadowDistance = null;

    private Vector3 moveVelocity = Vector3.zero;

    private Camera cam;
    private InputHandler inputHandler;

    public Vector3 camEndPosition;

    private float zoomVelocity = 0f;

    private void Awake() // Happens before Start() and start happens before the first-ever Update() on an object.
    {
        AudioListener.volume = 1;
        inputHandler = GetComponent<InputHandler>();
        cam = GetComponent<Camera>();

        // The rig's starting position is the point it eases back to when resetAfterFollow is set.
        camEndPosition = transform.parent.position;

        var requiredAspect = 1.77777f;

        // Grows for narrower screens: size 10 on a 4:3 display, aspect about 1.33, becomes about
        // 13.3, keeping the 16:9 width visible.
        zoom = cam.orthographicSize * (requiredAspect / cam.aspect); // Apply system for a "min distance to see"
        inputHandler.zoomLevel = zoom;

        updatePostProcessingProfile(Data.data().postProcessingProfile);

    }

    void updatePostProcessingProfile(UnityEngine.PostProcessing.PostProcessingProfile profile)
    {
        if (profile == null) return;
        var processingBehaviour = GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
        if (processingBehaviour == null) return;
        processingBehaviour.profile = profile;
    }

    void Start()
    {

        // Sound setting
        updateSoundSetting();
    }

    public void updateSoundSetting()
    {
        // Only off pauses the listener, while any setting other than on disables the music source;
        // a missing Music-tagged object is ignored.
        AudioListener.pause = Preferences.soundsEnabled == Preferences.SoundSetting.off;

        var musicObject = GameObject.FindWithTag("Music");
        if (musicObject == null) return;
        var audioSource = musicObject.GetComponent<AudioSource>();
        audioSource.enabled = Preferences.soundsEnabled == Preferences.SoundSetting.on;
    }

    void Update()
    {

        // Drops the lock whenever the target changes, so a new target is approached smoothly
        // before being snapped to.
        if (following != followLocked)
        {
            followLocked = null;
        }
    }

    void LateUpdate()
    {
        // Once the timer goes negative, following ends and any input disabled for it is restored.
        followTime -= Time.deltaTime;
        if (followTime < 0)
        {
            following = null;
            zoomVelocity = 0f;
            if (disableInteractionOnFollow)
                inputHandler.interactionEnabled = true;
            if (disableMovementOnFollow)
                inputHandler.movementEnabled = true;
        }

        if (following != null)
        {
            if (disableInteractionOnFollow) inputHandler.interactionEnabled = false;
            if (disableMovementOnFollow) inputHandler.movementEnabled = false;

            moveTowards(following.transform.position + Vector3.up);
            zoom = Mathf.SmoothDamp(zoom, followZoom, ref zoomVelocity, followSpeed / 2.5f);
        }
        else if (inputHandler.hasZoomed)
        {
            zoom = inputHandler.zoomLevel;
        }
        else
        {
            zoom = Mathf.SmoothDamp(zoom, inputHandler.zoomLevel, ref zoomVelocity, followSpeed / 5f);
            if (resetAfterFollow)
            {
                Vector3 moveVelocity = Vector3.zero;
                transform.parent.position = Vector3.SmoothDamp(transform.parent.position, camEndPosition, ref moveVelocity, followSpeed / 5f);
            }
        }
        
        if (constrainToBounds)
        {
            var p = transform.parent.position;
            // Clamps only the rig's horizontal position; height is untouched.
            p.x = Mathf.Clamp(p.x, minX, maxX);
            p.z = Mathf.Clamp(p.z, minZ, maxZ);
            transform.parent.position = p;
        }
    }


    /// <summary>
    /// The default duration of float.MaxValue keeps following until stopFollowing or a new call;
    /// jump sets zoom and position at once instead of easing.
    /// </summary>
    public void startFollowing(GameObject target, float duration = float.MaxValue, bool jump = false)
    {
        followLocked = null;
        following = target;

        followTime = duration;
        inputHandler.hasZoomed = false;

        moveVelocity = Vector3.zero;
        zoomVelocity = 0f;

        if (jump && target != null)
        {
            zoom = followZoom;
            transform.parent.position = positionForLookingAt(target.transform.position);
        }

        // Passing a null target releases movement immediately rather than waiting for the timer.
        if (target == null && disableMovementOnFollow)
            inputHandler.movementEnabled = true;
    }

    public void stopFollowing()
    {
        // A value just below zero makes the next LateUpdate end the follow.
        followTime = -float.Epsilon;
    }

    /// <summary>
    /// Intersects the ray through the screen centre with a horizontal plane at the target's height
    /// to find where the camera looks, then shifts the rig horizontally by the offset from there to
    /// the followed object, so following must be set.
    /// </summary>
    private Vector3 positionForLookingAt(Vector3 target)
    {
        Plane groundPlane = new Plane(Vector3.up, target);
        var cameraRay = cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
        float dist;
        groundPlane.Raycast(cameraRay, out dist);
        var directionedDistance = Vector3.Normalize(cameraRay.direction) * dist;
        var difference = following.transform.position - (transform.position + directionedDistance);
        difference.y = 0;

        return transform.parent.position + difference;
    }

    private void moveTowards(Vector3 target)
    {
        var p = positionForLookingAt(target);

        // After first coming within 0.1 units, the rig snaps to the target each frame instead of
        // easing.
        if (followLocked)
        {
            transform.parent.position = p;
        }
        else
        {
            transform.parent.position = Vector3.SmoothDamp(transform.parent.position, p, ref moveVelocity, followSpeed / 5f);
            if (Vector3.Distance(p, transform.parent.position) < 0.1f)
            {
                followLocked = following;
            }
        }

        // Without a reset, the follow zoom is written back so player zoom continues from it.
        if (!resetAfterFollow) inputHandler.zoomLevel = zoom;
    }

    public void setOverrideShadowDistance(float distance)
    {
        overrideShadowDistance = distance;
        QualitySettings.shadowDistance = distance;
    }

    public float zoom
    {
        get
        {
            return cam.orthographicSize;
        }
        set
        {
            cam.orthographicSize = value;
            // Resets, then pushes back along local z by twice the excess over closeness: zoom 10
            // with closeness 6 moves the camera 8 units back, and shadow distance becomes 60
            // unless overridden.
            transform.localPosition = new Vector3(0, 0, 0);
            transform.Translate(new Vector3(0, 0, -(value - closeness) * 2), Space.Self);
            if (!overrideShadowDistance.HasValue) QualitySettings.shadowDistance = value * 4f + 20;
        }
    }

    void OnDrawGizmosSelected()
    {

        Gizmos.color = Color.blue;

        Gizmos.DrawWireCube(new Vector3(maxX, 0, 0), new Vector3(1f, 1f, 10f));
        Gizmos.DrawWireCube(new Vector3(minX, 0, 0), new Vector3(1f, 1f, 10f));
        Gizmos.DrawWireCube(new Vector3(0, 0, maxZ), new Vector3(10f, 1f, 1f));
        Gizmos.DrawWireCube(new Vector3(0, 0, minZ), new Vector3(10f, 1f, 1f));

    }
}
