/*
 * Carries a public Transform reference named position and has no behaviour of its own.
 */
using UnityEngine;

public class CustomControlPosition : MonoBehaviour
{
	public Transform position;
}
