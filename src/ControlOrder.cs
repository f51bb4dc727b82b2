/*
 * Carries a public integer index and has no behaviour of its own.
 */
using UnityEngine;

public class ControlOrder : MonoBehaviour
{
	public int index;
}
