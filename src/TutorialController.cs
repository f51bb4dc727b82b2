/*
 * Drives the tutorial level. It registers itself as the LevelController's delegate in Awake and
 * makes the camera follow the train on Start. It exposes steps that change speed, show text, the
 * hand hint or gamepad prompts, and end the level. onStartTrain acts according to the private
 * State.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class TutorialController : MonoBehaviour, LevelControllerDelegate
{
	[SerializeField] private Train train;
	[SerializeField] private Car vehicle;
	[SerializeField] private Fade handFade;
	[SerializeField] private Text tutorialText;
	[SerializeField] private Text tutorialSmallText;
	[SerializeField] private AudioSource music;
	[SerializeField] private TutorialGamepad gamepad;
	[SerializeField] private Fade tutorialUI;
    [SerializeField] private LevelController levelController;
    
	private bool gamepadMode;
	private State state;

	/// <summary>
	/// In the editor, fills an empty levelController from the same GameObject.
	/// </summary>
	void OnValidate()
	{
	    if (this.levelController == null)
	    {
	        this.levelController = GetComponent<LevelController>();
	    }
	}
	
	void Start()
	{
		this.state = State.running;
		Camera.main.GetComponent<CameraHandler>().startFollowing(train.gameObject, float.MaxValue, true);
		this.StartCoroutine(collectGarbage()); //collect garbage to make sure tutorial works well
	}

    /// <summary>
    /// Awake runs before Start, so the delegate is set before the level starts running.
    /// </summary>
    void Awake()
    {
        this.levelController.delegation = this;
    }

    IEnumerator collectGarbage()
	{
		yield return new WaitForEndOfFrame();
		GC.Collect();
	}

	/// <summary>
	/// waiting releases the stopped car. slowed restores speed, hides the text and clears the
	/// gamepad prompt. stopped only hides the text.
	/// </summary>
	public void onStartTrain()
	{
		if (this.state == State.waiting)
		{
			this.vehicle.stopped = false;
			this.state = State.running;
		}
		else if (this.state == State.slowed)
		{
			this.state = State.stopped;
			this.tutorialText.GetComponent<Fade>().fadeOut();
			this.speedUp();
			this.gamepad.setState(TutorialGamepad.State.none);

			// Two seconds later, if the train is still stopped, the hand and the "click again"
			// hint are shown.
			Dispatch.after(this, 2, () =>
			{
				if (this.train.stopped)
				{
					this.handFade.fadeIn();
					this.showText("intro click again");
				}
			});
		}
		else if (this.state == State.stopped)
		{
			this.tutorialText.GetComponent<Fade>().fadeOut();
		}
	}

	/// <summary>
	/// Dividing by 3 here and multiplying in speedUp restores the speed: 9 becomes 3 and then 9
	/// again. Two slowDowns without a speedUp compound to a ninth.
	/// </summary>
	public void slowDown()
	{
		this.train.speed /= 3;
		this.vehicle.speed /= 3;
		this.state = State.slowed;
	}

	public void speedUp()
	{
		this.train.speed *= 3;
		this.vehicle.speed *= 3;
	}

	public void hideText()
	{
		this.tutorialText.GetComponent<Fade>().fadeOut();
	}

	public void hideSmallText()
	{
		this.tutorialSmallText.GetComponent<Fade>().fadeOut();
	}

	public void showText(string text)
	{
		if (this.gamepadMode)
		{
			// In gamepad mode, tries a key with " gamepad" appended and falls back to the plain
			// key when that lookup returns null.
			var gamepadText = (text + " gamepad").localized();
			if (gamepadText != null)
			{
				this.tutorialText.text = gamepadText;
				this.tutorialText.GetComponent<Fade>().perform(0, false, true);
				return;
			}
		}

		this.tutorialText.text = text.localized(text);
		this.tutorialText.GetComponent<Fade>().perform(0, false, true);
	}

	public void showSmallText(string text)
	{
		this.tutorialSmallText.text = text.localized(text);
		this.tutorialSmallText.GetComponent<Fade>().perform(0, false, true);
	}

	public void setCameraFocus(GameObject target)
	{
		Camera.main.GetComponent<CameraHandler>().following = target;
	}

	public void end()
	{
		// After 2 s the text hides, the camera stops following and the drop-in runs. After 3 s the
		// level-select scene loads. Both timers are coroutines on this object.
		Dispatch.after(this, 2, () =>
		{
			this.hideText();
			Camera.main.GetComponent<CameraHandler>().following = null;
			Camera.main.transform.parent.GetComponent<DropIn3D>().perform(0, true);
		});
		Dispatch.after(this, 3, () => { SceneManager.LoadScene("Level select"); });
	}

	public void switchToGamepadMode()
	{
		this.gamepadMode = true;
		this.handFade.gameObject.SetActive(false);
		this.gamepad.gameObject.SetActive(true);
	}

	public void showFinger(GameObject attachedTo)
	{
		this.handFade.fadeIn();
		this.handFade.GetComponent<FloatingUI>().attachTo(attachedTo);
	}

	public void hideFinger()
	{
		this.handFade.fadeOut();
	}

	/// <summary>
	/// The tutorial never asks for the intro.
	/// </summary>
	public bool shouldShowIntro()
	{
		return false;
	}

	public void passengersUpdated(int passengersTransported) {}

	public IEnumerator gameWinRoutine()
	{
		yield break;
	}

	public IEnumerator gameLoseRoutine()
	{
	    // ReferenceEquals tests the raw reference rather than Unity's overloaded equality.
	    if (ReferenceEquals(this.tutorialUI, null))
	    {
	        yield break;
	    }
	    this.tutorialUI.fadeOut();
		yield break;
	}

	private enum State
	{
		waiting,
		running,
		slowed,
		stopped
	}
}
