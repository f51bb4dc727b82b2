/*
 * When interacted with, asks the scene's DepotController to select the DepotTrain found on this
 * object's parent, passing true.
 */
using UnityEngine;

public class PickTrain : MonoBehaviour, Interactable
{
	DepotTrain train;

	void Start()
	{
		train = transform.parent.GetComponent<DepotTrain>();
	}

	public void interact(Vector3 point)
	{
		GameObject.FindObjectOfType<DepotController>().selectTrain(train, true);
	}
}
