/*
 * Disables every renderer under this object if it starts below minY. The check runs once in Awake,
 * so later movement does not change visibility.
 */
using UnityEngine;

public class HideOutsideBounds : MonoBehaviour
{
    public float minY = -0.5f;

    private void Awake()
    {
        if (transform.position.y < minY)
        {
            foreach (Renderer rend in GetComponentsInChildren<Renderer>())
            {
                rend.enabled = false;
            }
        }
    }
}
