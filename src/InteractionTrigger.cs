/*
 * Bridges the Interactable interface to a UnityEvent: every interaction fires onInteract, and the
 * hit point is ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public sealed class InteractionTrigger : MonoBehaviour, Interactable
{
    public UnityEvent onInteract = new UnityEvent();
    
    public void interact(Vector3 point)
    {
        onInteract.Invoke();
    }
}
