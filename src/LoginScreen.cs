/*
 * Sends sign-up and log-in requests built from the text fields and waits for each one. On success
 * it stores the returned auth token and hides this screen; on failure it shows the error in a
 * popup. The known cases, a taken username or wrong credentials, get a fixed message, and any
 * other error text is shown as received.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public sealed class LoginScreen : MonoBehaviour
{
	[SerializeField] Server server;
	[SerializeField] Text emailText;
	[SerializeField] Text usernameText;
	[SerializeField] Text passwordText;
	[SerializeField] ErrorPopup errorPopup;



	/// <summary>
	/// Hides this screen with its Pop and shows the other screen with that object's Pop.
	/// </summary>
	public void switchToOtherScreen(GameObject other)
	{
		GetComponent<Pop>().perform(0, true);
		other.GetComponent<Pop>().perform(0, false);
	}

	public void signUp()
	{
		StartCoroutine(signupRoutine(emailText.text, usernameText.text, passwordText.text));
	}

	private IEnumerator signupRoutine(string email, string username, string password)
	{
		Server.UserCreateRequest request = new Server.UserCreateRequest(email, username, password);
		// The request's error fields and user are read only after the send routine has finished.
		yield return server.sendRequest(request);

		if (request.error == Server.UserCreateRequest.Error.usernameTaken) {
			Debug.Log("Username already taken");
			errorPopup.showMessage("Username already taken");
		} else if (request.rawError != null) {
			Debug.Log(request.rawError);
			errorPopup.showMessage(request.rawError);
		} else {
			Debug.Log(request.user);
			server.authToken = request.user.auth_token;
			GetComponent<Pop>().perform(0, true);
		}
	}

	public void logIn()
	{
		StartCoroutine(loginRoutine(usernameText.text, passwordText.text));
	}

	private IEnumerator loginRoutine(string username, string password)
	{
		Server.UserLoginRequest request = new Server.UserLoginRequest(username, password);
		yield return server.sendRequest(request);

		if (request.error == Server.UserLoginRequest.Error.invalidCredentials) {
			Debug.Log("Wrong username or password");
			errorPopup.showMessage("Wrong username or password");
		} else if (request.rawError != null) {
			Debug.Log(request.rawError);
			errorPopup.showMessage(request.rawError);
		} else {
			Debug.Log(request.user);
			server.authToken = request.user.auth_token;
			GetComponent<Pop>().perform(0, true);
		}
	}
}
