/*
 * Fills the about screen's labels once at start and exposes parameterless handlers, each opening a
 * fixed web address, for UI buttons to call.
 */
using UnityEngine;
using UnityEngine.UI;


public sealed class AboutSceneController : MonoBehaviour {
	[SerializeField] private Text fatalitiesLabel;
	[SerializeField] private Text buildNoLabel;
	[SerializeField] private FastSpin logoSpin;


	void Start() {
		// Shadow distance is a global quality setting, so 40 stays in effect after this scene
		// until something else sets it.
		QualitySettings.shadowDistance = 40;
		fatalitiesLabel.text = "Total fatalities: " + Data.data().totalFatalities();

		// The GUID is wrapped in parentheses only when present.
		var build = string.IsNullOrEmpty(Application.buildGUID) ? string.Empty : "(" + Application.buildGUID + ")";
		buildNoLabel.text = Application.version + " " + build;
	}


	#region Actions

	public void OpenJoinClub() {
		Application.OpenURL("https://studio.example/#jointheclub");
	}

	public void OpenDiscord() {
		Application.OpenURL("https://chat.example/invite");
	}

	public void OpenFacebook() {
		Application.OpenURL("https://social.example/game");
	}

	public void OpenConductAR() {
		Application.OpenURL("https://game.example/ar");
	}

	public void OpenConductTHIS() {
		Application.OpenURL("https://game.example/this");
	}

	#endregion
}
