/*
 * Each frame, asks the sibling InputHandler what lies under the mouse and points the sibling
 * OutlineEffect at it with a colour. User-controlled wagons are green when their train is stopped
 * and red when it is not. Track switches are yellow, and enabled InteractableMouseover objects use
 * their own colour. The checks run in that order, and the first match wins.
 */
using UnityEngine;

public sealed class OutlineObjectUnderCursor : MonoBehaviour
{
	InputHandler inputHandler;
	OutlineEffect outline;

	private void Awake()
	{
		this.inputHandler = GetComponent<InputHandler>();
		this.outline = GetComponent<OutlineEffect>();
	}

	private void Update()
	{
		// Cleared first so the outline vanishes on any frame where no case below sets it.
		outline.target = null;

		Vector3 mousePoint;
		var objectUnderMouse = inputHandler.objectUnderCursor(Input.mousePosition, out mousePoint);
		if (objectUnderMouse == null)
		{
			return;
		}

		var wagon = objectUnderMouse.GetComponent<WagonInteract>();
		if (wagon != null)
		{
			var wagonController = objectUnderMouse.GetComponentInParent<Wagon>();
			var train = wagonController.getTrain();
			if (!train.userControl)
			{
				return;
			}

			var stopped = train.stopped;

			// Outlines the parent of the Wagon's object rather than the collider that was hit.
			outline.target = wagonController.transform.parent.gameObject;
			outline.setColor(stopped ? Color.green : Color.red);
			return;
		}

		var trackSwitch = objectUnderMouse.GetComponent<TrackSwitch>();
		if (trackSwitch != null)
		{
			outline.target = objectUnderMouse;
			outline.setColor(Color.yellow);
			return;
		}

		var behavior = objectUnderMouse.GetComponent<InteractableMouseover>();
		if (behavior != null && behavior.enabled)
		{
			outline.target = behavior.highlightTarget;
			outline.setColor(behavior.mouseoverColor);
			return;
		}
	}
}
