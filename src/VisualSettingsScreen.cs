/*
 * Switches between the general settings list and the resolution sub-screen. Returning to the
 * general list reloads the panel's values from the save file and refreshes its labels, so they
 * match what was saved. applyAndReturn hands the post-processing profile to Data, then goes to
 * level select.
 */
using UnityEngine;

public sealed class VisualSettingsScreen : MonoBehaviour
{
	[SerializeField] private VisualSettingsPanel panel;
	[SerializeField] private GameObject generalSettings;
	[SerializeField] private GameObject resolutionSettings;

	public void applyAndReturn()
	{
		this.panel.saveProfile();
		GetComponent<ChangeScene>().goToLevelSelect(animated: true);
	}

	public void showResolutions()
	{
		this.generalSettings.SetActive(false);
		this.resolutionSettings.SetActive(true);
	}

	public void showGeneralSettings()
	{
		this.generalSettings.SetActive(true);
		this.resolutionSettings.SetActive(false);
		this.panel.readSettingsFromSavegame();
		this.panel.updateSettingValues();
	}
}
