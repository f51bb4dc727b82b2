using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One button per entry of Screen.resolutions is cloned beside the prototype. A click saves the
/// resolution, applies it and returns to the general settings.
/// </summary>
public sealed class ResolutionScreen : MonoBehaviour
{
	[SerializeField] private VisualSettingsScreen settingsScreen;
	[SerializeField] private Button prototype;

	void Start()
	{
		var parent = prototype.transform.parent;
		foreach (Resolution resolution in Screen.resolutions)
		{
			var button = Instantiate(prototype, parent);
			button.GetComponentInChildren<Text>().text = resolution.width + " x " + resolution.height;
			button.onClick.AddListener(() => setResolution(resolution));
		}
		Destroy(prototype.gameObject);
	}

	void setResolution(Resolution resolution)
	{
		Data.data().getSaveFile().graphics.resolution = new GraphicsSettings.ResolutionSetting { width = resolution.width, height = resolution.height };
		Data.data().saveData();
		Data.data().setResolution();
		settingsScreen.showGeneralSettings();
	}
}
