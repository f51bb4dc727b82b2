/*
 * Settings panel that cycles the sound setting and shows its localized label, sets the language
 * flag, quits the app and asks before resetting saved data. Start refreshes the label and then
 * hides the panel, so toggle reveals it later. Each sound change writes Preferences, notifies the
 * main camera's CameraHandler and then redraws the label.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class SettingsPopup : MonoBehaviour {
	[SerializeField]
	Text soundValue;
	[SerializeField]
	Image languageFlag;
	[SerializeField]
	PopupMessage resetDataPopup;
	[SerializeField]
	ChangeScene changeScene;
	[SerializeField]
	LanguageScreen languageScreen;

	void Start() {
		updateDisplay();
		gameObject.SetActive(false);
		languageFlag.sprite = languageScreen.flagForLanguage(LocalizationManager.get().getCurrentLocalization().language);
	}

	public void toggle() {
		if (gameObject.activeSelf) {
			gameObject.SetActive(false);
		} else {
			gameObject.SetActive(true);
		}
	}

	private void updateDisplay() {
		switch (Preferences.soundsEnabled) {
			case Preferences.SoundSetting.on:
				soundValue.text = "settings sounds on".localized("On");
				break;
			case Preferences.SoundSetting.noMusic:
				soundValue.text = "settings sounds no music".localized("No music");
				break;
			case Preferences.SoundSetting.off:
				soundValue.text = "settings sounds off".localized("Off");
				break;
		}
	}

	public void updateSoundSetting() {
		// Cycles on to noMusic to off and back to on.
		switch (Preferences.soundsEnabled) {
			case Preferences.SoundSetting.on:
				Preferences.soundsEnabled = Preferences.SoundSetting.noMusic;
				break;
			case Preferences.SoundSetting.noMusic:
				Preferences.soundsEnabled = Preferences.SoundSetting.off;
				break;
			case Preferences.SoundSetting.off:
				Preferences.soundsEnabled = Preferences.SoundSetting.on;
				break;
		}

		// Must follow the Preferences write above; if the main camera has no CameraHandler,
		// GetComponent returns null and this call throws.
		Camera.main.GetComponent<CameraHandler>().updateSoundSetting();

		updateDisplay();
	}

	public void quitGame() {
		Application.Quit();
	}

	public void showResetData() {
		resetDataPopup.gameObject.SetActive(true);
		resetDataPopup.StartCoroutine(resetDataPopup.countdownAccept());
		// On accept, all data is reset before the wait scene is requested.
		resetDataPopup.onAccept.AddListener(delegate {
			Data.data().resetEverything();
			changeScene.goToWait();
		});
	}
}
