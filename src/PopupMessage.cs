/*
 * Shows a popup with a title and a body. Closing fires onClose and accepting fires onAccept, and
 * either one then pops the Pop out and fades the Fade. countdownAccept is a coroutine that locks
 * the accept button while it counts down from 5, one second per number. Then it restores the
 * localized label and unlocks the button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupMessage : MonoBehaviour
{
	[SerializeField] private Pop pop;
	[SerializeField] private Fade fade;
	[SerializeField] private Text titleLabel;
	[SerializeField] private Text bodyLabel;
	[SerializeField] private Text acceptLabel;

	public UnityEvent onClose;
	public UnityEvent onAccept;

	public void show(string title, string body)
	{
		titleLabel.text = title;
		bodyLabel.text = body;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Reactivates the Pop's object on each enable, since a finished pop-out can leave it inactive.
	/// </summary>
	public void OnEnable()
	{
		pop.gameObject.SetActive(true);
	}

	public void goAway()
	{
		onClose.Invoke();
		pop.perform(inverse: true);
		fade.perform(0f, true, false);
	}

	public void accept()
	{
		onAccept.Invoke();
		pop.perform(inverse: true);
		fade.perform(0f, true, false);
	}

	public IEnumerator countdownAccept()
	{
		var text = "settings resetdata popup button".localized();

		// Disabling the Button component blocks clicks during the countdown. The label is black
		// while counting and turns white when clicks are allowed again.
		acceptLabel.GetComponent<Button>().enabled = false;
		acceptLabel.color = Color.black;

		int count = 5;
		while (count > 0)
		{
			acceptLabel.text = count.ToString();
			yield return new WaitForSeconds(1);
			count--;
		}

		acceptLabel.color = Color.white;
		acceptLabel.text = text;
		acceptLabel.GetComponent<Button>().enabled = true;
	}

}
