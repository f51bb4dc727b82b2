/*
 * Writes the given message into the label, then runs the Pop component on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class ErrorPopup : MonoBehaviour {

	[SerializeField] Text messageText;


	////
	// INTERFACE
	////

	public void showMessage (string message) {
		messageText.text = message;
		GetComponent<Pop>().perform();
	}

}
