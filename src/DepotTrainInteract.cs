/*
 * Gives a depot train the Interactable interface; its interact method receives a point and takes
 * no action.
 */
using UnityEngine;

public class DepotTrainInteract : MonoBehaviour, Interactable
{
	public void interact (Vector3 point)
	{
	}
}
