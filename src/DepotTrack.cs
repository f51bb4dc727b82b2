/*
 * Represents one depot bay. Its unlocked flag swaps the closed and open doors, shows or hides the
 * train and enables the Selectable. UI select and submit events are forwarded to the scene's
 * DepotController.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DepotTrack : MonoBehaviour, ISelectHandler, ISubmitHandler
{
	[SerializeField]
	private GameObject closedDoor;
	[SerializeField]
	private GameObject openDoor;
	public DepotTrain train;
	
	private bool _unlocked = false;
	public bool unlocked
	{
		get { return _unlocked;}
		set
		{
			_unlocked = value;
			closedDoor.SetActive(!_unlocked);
			openDoor.SetActive(_unlocked);
			train.gameObject.SetActive(_unlocked);
			GetComponent<Selectable>().enabled = unlocked;
		}
	}
	
	public void OnSelect(BaseEventData data)
	{
		FindObjectOfType<DepotController>().selectTrain(train);
	}

	public void OnSubmit(BaseEventData data)
	{
		FindObjectOfType<DepotController>().done();
	}
}
