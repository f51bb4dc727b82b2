/*
 * After startParallax is called, moves the object toward negative world x by speed units per
 * second and never stops.
 */
using UnityEngine;

public class StarParallax : MonoBehaviour
{
    private bool started;

    public float speed = 2.0f;

    void Update()
    {
        if (started)
        {

            Vector3 pos = transform.position;
            Vector3 newPos = new Vector3(pos.x - speed * Time.deltaTime, pos.y, pos.z);
            transform.position = newPos;
        }
    }

    public void startParallax()
    {
        started = true;
    }
}
