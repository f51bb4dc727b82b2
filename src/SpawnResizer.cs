/*
 * Pops the object in: scale goes from startScale to overScale over startToOver seconds, then to
 * targetScale over overToTarget seconds, after which the component disables itself.
 */
using UnityEngine;

public class SpawnResizer : MonoBehaviour
{
    public AudioSource soundEffect;

    private float progress = 0.0f;

    public Vector3 startScale = new Vector3(0.0f, 0.0f, 0.0f);

    public Vector3 overScale = new Vector3(0.6f, 0.6f, 0.6f);

    public Vector3 targetScale = new Vector3(0.5f, 0.5f, 0.5f);

    public float startToOver = 0.5f;

    public float overToTarget = 0.2f;

    void Start() { }

    void Update()
    {        
        progress += Time.deltaTime;
        if (progress < startToOver)
        {
            transform.localScale = Vector3.Lerp(startScale, overScale, progress / startToOver);
        }
        else if (progress < startToOver + overToTarget)
        {
            // With the defaults, at 0.6 seconds prog is 0.1, halfway through the second stage,
            // giving a scale of 0.55.
            float prog = progress - startToOver;
            transform.localScale = Vector3.Lerp(overScale, targetScale, prog / overToTarget);
        }
        else
        {
            transform.localScale = targetScale;
            enabled = false;
        }
    }
}
