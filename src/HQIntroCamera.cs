using System.Collections;
using UnityEngine;

public class HQIntroCamera : MonoBehaviour
{
    [SerializeField]
    private int steps = 50;

    public IEnumerator panTo(Vector3 point)
    {
        Vector3 start = transform.position;
        // Only x follows the target, offset 9 units to the left; height and depth stay put.
        Vector3 to = new Vector3(point.x - 9, transform.position.y, transform.position.z);

        for (int i = 0; i < steps; i++)
        {
            // Progress runs from 1/steps to 1, so the last step lands on the target.
            float progress = (float)(i + 1) / (float)steps;

            transform.position = Vector3.Lerp(start, to, progress);

            yield return new WaitForEndOfFrame();
        }
    }
}
