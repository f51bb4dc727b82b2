/*
 * Shows the animated gamepad hint for a tutorial step. The current State decides which sprite sets
 * the left and right ImageAnimation receive. setStateByString maps a name to a State. setState
 * ignores repeats. While the trigger prompt is up, Update switches between showPressTrigger and
 * showPressButtonAfterTrigger as the "Alt" button is held or released.
 */
using System;
using UnityEngine;

public class TutorialGamepad : MonoBehaviour
{
	[SerializeField] private ImageAnimation leftGamepad;
	[SerializeField] private ImageAnimation rightGamepad;

	[SerializeField] private Sprite controllerTrigger;
	[SerializeField] private Sprite controllerTriggerRed;
	[SerializeField] private Sprite controllerTriggerDown;

	[SerializeField] private Sprite controllerButton;
	[SerializeField] private Sprite controllerButtonRed;

	/// <summary>
	/// Starts at none, and Start applies it once so both sides begin configured.
	/// </summary>
	private State state = State.none;

	void Start()
	{
		this.updateState();
	}

	void Update()
	{
		switch (this.state)
		{
			// The plain button prompt waits for no input here.
			case State.showPressButton:
				break;
			case State.showPressTrigger:
				// Holding "Alt" moves on to the button prompt. Releasing it in the next state
				// returns to the trigger prompt.
				if (Input.GetButton("Alt"))
				{
					this.setState(State.showPressButtonAfterTrigger);
				}
				break;
			case State.showPressButtonAfterTrigger:
				if (!Input.GetButton("Alt"))
				{
					this.setState(State.showPressTrigger);
				}
				break;
		}
	}

	[Serializable]
	public enum State
	{
		showPressButton,
		showPressTrigger,
		showPressButtonAfterTrigger,
		none
	}

	/// <summary>
	/// Accepts exactly the State member names. Any other string throws an exception without a
	/// message.
	/// </summary>
	public void setStateByString(string state)
	{
		State stateEnum;

		switch (state)
		{
			case "showPressButton":
				stateEnum = State.showPressButton;
				break;
			case "showPressTrigger":
				stateEnum = State.showPressTrigger;
				break;
			case "showPressButtonAfterTrigger":
				stateEnum = State.showPressButtonAfterTrigger;
				break;
			case "none":
				stateEnum = State.none;
				break;
			default:
				throw new Exception();
		}

		this.setState(stateEnum);
	}

	public void setState(State state)
	{
		// Setting the current state again does not reassign sprites.
		if (state == this.state) return;
		this.state = state;
		this.updateState();
	}

	private void updateState()
	{
		switch (this.state)
		{
			case State.showPressButton:
				this.leftGamepad.setSprites(null);
				this.rightGamepad.setSprites(new Sprite[]{this.controllerButton, this.controllerButtonRed});
				break;
			// The left side gets the single "held" trigger sprite, and the right side gets the two
			// button sprites.
			case State.showPressButtonAfterTrigger:
				this.leftGamepad.setSprites(new Sprite[]{this.controllerTriggerDown});
				this.rightGamepad.setSprites(new Sprite[]{this.controllerButton, this.controllerButtonRed});
				break;
			case State.showPressTrigger:
				this.leftGamepad.setSprites(new Sprite[]{this.controllerTrigger, this.controllerTriggerRed});
				this.rightGamepad.setSprites(null);
				break;
			case State.none:
				this.leftGamepad.setSprites(null);
				this.rightGamepad.setSprites(null);
				break;
		}
	}
}
