/*
 * Holds a mouseover colour and a highlight target. In the editor, the target defaults to this
 * object.
 */
using UnityEngine;

public sealed class InteractableMouseover : MonoBehaviour
{
    public Color      mouseoverColor;
    public GameObject highlightTarget;

    private void OnEnable()
    {
    }

    private void OnValidate()
    {
        // OnValidate runs in the editor and fills an empty target with this object.
        if (highlightTarget == null)
        {
            highlightTarget = gameObject;
        }
    }
}
