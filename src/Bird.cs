/*
 * Flies the first child in a circle around this object at a fixed linear speed, facing along its
 * path; Awake gives each bird a random starting heading.
 */
using UnityEngine;

[SelectionBase]
public sealed class Bird : MonoBehaviour 
{
	public float radius = 10f, speed = 1f;
	public bool flip;
	private float currentAngle;

	private Transform child;

	private void Awake()
	{
		child = transform.GetChild(0);
		transform.Rotate(new Vector3(0f, Random.Range(0f, 360f), 0f));
	}

    private void Update()
    {
        float circumference = 2 * Mathf.PI * radius;
        // Works in arc length so speed is in units per second: radius 10 gives a circumference of
        // about 62.8, so speed 1 advances about 5.7 degrees a second.
        float movementAlongCircumference = Mathf.InverseLerp(0f, 360f, currentAngle) * circumference;
        movementAlongCircumference += (flip ? -1 : 1) * speed * Time.deltaTime;
        movementAlongCircumference = Mathf.Repeat(movementAlongCircumference, circumference);
        currentAngle = Mathf.Lerp(0f, 360f, movementAlongCircumference / circumference);

        var x = radius * Mathf.Cos(currentAngle * Mathf.Deg2Rad);
		var z = radius * Mathf.Sin(currentAngle * Mathf.Deg2Rad);
        child.localPosition = new Vector3(x, 0f, z);
		child.LookAt(transform);
		child.Rotate(0f, flip ? -90f : 90f, 0f);
    }

    private void OnDrawGizmos() => 
        Gizmos.DrawSphere(transform.position, 0.1f);
}
