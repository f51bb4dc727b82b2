/*
 * Moves an object vertically relative to the world position captured in Awake, along curve or
 * inverseCurve over duration seconds of Time.time, after an optional delay. perform starts the
 * motion, either called directly or run from Start or OnEnable as trigger selects. Update then
 * reapplies the position each frame until the end time passes.
 */
using UnityEngine;

public class DropIn3D : MonoBehaviour
{
    public float duration = 0.5f;
    [HideInInspector]
    public Vector3 startPosition;
    public float delay;
    public float amount = 100f;
    [SerializeField]
    private bool towardsZero = true;
    [SerializeField]
    private AnimationCurve curve;
    [SerializeField]
    private bool inverse;
    [SerializeField]
    private AnimationCurve inverseCurve;
    private float? startTime;
    private Transform transform;

    [SerializeField]
    private Trigger trigger;
    enum Trigger
    {
        None, Start, OnEnable
    }

    void Awake()
    {
        transform = GetComponent<Transform>();
        startPosition = transform.position;
    }

    void Start()
    {
        if (trigger == Trigger.Start)
        {
            perform(delay);
        }
    }

    void OnEnable()
    {
        if (trigger == Trigger.OnEnable)
        {
            perform(delay);
        }
    }

    void Update()
    {
        if (startTime != null)
        {
            updatePosition((float)startTime);
        }
    }

    void updatePosition(float time)
    {
        if (time + duration < Time.time)
        {
            return;
        }
        time = Mathf.Max(Time.time - time, 0);
        float factor;
        if (inverse)
        {
            factor = inverseCurve.Evaluate(time / duration);
        }
        else
        {
            factor = curve.Evaluate(time / duration);
        }
        // towardsZero moves from amount above the start down to it as the curve rises; otherwise
        // the object moves upward from the start. Amount 100 with factor 0.25 gives +75 or +25.
        if (towardsZero)
        {
            transform.position = startPosition + new Vector3(0, amount - factor * amount, 0);
        }
        else
        {
            transform.position = startPosition + new Vector3(0, factor * amount, 0);
        }
    }

    public void perform(float delay = 0, bool inverse = false)
    {
        // The argument overwrites the serialized inverse flag, so the Start and OnEnable triggers
        // always use curve.
        this.inverse = inverse;
        startTime = Time.time + delay;
        updatePosition((float)startTime);
    }
}
