/*
 * Whenever any collider enters, spawns the splash effect under this object at the entrant's
 * horizontal position with a world height of zero.
 */
using UnityEngine;

public class Splash : MonoBehaviour
{
    [SerializeField]
    private GameObject splashEffect;

    void OnTriggerEnter(Collider other)
    {
        GameObject splash = Instantiate(splashEffect);
        splash.transform.SetParent(transform, false);
        Vector3 pos = other.transform.position;
        pos.y = 0;
        splash.transform.position = pos;
        splash.transform.localScale = Vector3.one;
    }
}
