/*
 * Drives the settings screen: Start refreshes the colorblind label and material, re-runs
 * localization on the purchase labels, then shows only the TV settings group. Button handlers load
 * other scenes, flip the colorblind preference or change saved data through Data. The colorblind
 * state lives in Preferences, and setColorblind is the one path that both writes it and refreshes
 * what shows it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsSceneControl : MonoBehaviour
{

	[SerializeField]
	private Text soundSetting;

	[SerializeField]
	private Text soundSetting2;

	[SerializeField]
	private Text colorblindSetting;

	[SerializeField]
	private Text colorblindSetting2;

	[SerializeField]
	private Material purpleMaterial;

	[SerializeField]
	private Material orangeMaterial;

	[SerializeField]
	private Material type3Material;

	[SerializeField]
	private Button restorePurchasesButton;

	[SerializeField]
	private Button buyRemoveAdsButton;

	[SerializeField]
	private Button buyEverythingButton;

	[SerializeField]
	private Text removeAdsSubtitle;

	[SerializeField]
	private Text buyEverythingSubtitle;

	[SerializeField]
	private Text removeAdsTitle;

	[SerializeField]
	private Text buyEverythingTitle;

	[SerializeField]
	private Text removeAdsPrice;

	[SerializeField]
	private Text buyEverythingPrice;

	[SerializeField]
	private PopupMessage popup;

	[SerializeField]
	private PopupMessage popupQuestion;

	[SerializeField]
	private GameObject waitScreen;

	[SerializeField]
	private AudioSource winSound;

	[SerializeField]
	private GameObject closeButton;

	[SerializeField]
	private GameObject touchSettings;

	[SerializeField]
	private GameObject tvSettings;

	private void Start()
	{
		updateColorblindSetting();
		updateButtonsState();
		customizeToPlatform();
	}

	/// <summary>
	/// Both flags end up fixed, so the close button and touch settings are always hidden and the TV
	/// settings group is always shown.
	/// </summary>
	private void customizeToPlatform()
	{
		bool touchEnabled = false;
		bool tvEnabled = false;

		tvEnabled = true;

		closeButton.SetActive(touchEnabled);
		touchSettings.SetActive(touchEnabled);
		tvSettings.SetActive(tvEnabled);
	}

	public void goToLevelSelect()
	{
		SceneManager.LoadScene("Level select");
	}

	public void replayIntro()
	{
		SceneManager.LoadScene("Intro");
	}

	public void toggleColorblind()
	{
		setColorblind(!Preferences.colorblind);
	}

	/// <summary>
	/// The preference is written before the refresh because updateColorblindSetting reads the value
	/// back from Preferences rather than taking a parameter.
	/// </summary>
	public void setColorblind(bool enabled)
	{
		Preferences.colorblind = enabled;
		updateColorblindSetting();
	}

	public void showAboutUs()
	{
		Application.OpenURL("https://studio.example/");
	}

	public void restorePurchases()
	{
	}

	public void removeAds()
	{
	}

	public void buyItAll()
	{
	}

	public void rateGame()
	{
	}

	private void updateButtonsState()
	{
		removeAdsTitle.GetComponent<LocalizedLabel>().localize();
		removeAdsSubtitle.GetComponent<LocalizedLabel>().localize();
		buyEverythingTitle.GetComponent<LocalizedLabel>().localize();
		buyEverythingSubtitle.GetComponent<LocalizedLabel>().localize();
	}

	/// <summary>
	/// Both labels get the same localized text, and type3Material takes orange's color when enabled
	/// and purple's otherwise; since the material object itself is changed, every renderer sharing
	/// it changes too.
	/// </summary>
	private void updateColorblindSetting()
	{
		bool isEnabled = Preferences.colorblind;
		colorblindSetting.text = (isEnabled ? "settings sounds on" : "settings sounds off").localized();
		colorblindSetting2.text = colorblindSetting.text;

		if (isEnabled)
		{
			type3Material.color = orangeMaterial.color;
		}
		else
		{
			type3Material.color = purpleMaterial.color;
		}
	}

	/// <summary>
	/// Unlike SettingsDialog's handlers, this one and resetAllData change saved data without
	/// reloading a scene.
	/// </summary>
	public void getCoins()
	{
		Data.data().changeCoins(1000);
	}

	public void resetAllData()
	{
		Data.data().resetEverything();
	}

	public void outro()
	{
		SceneManager.LoadScene("Outro");
	}
}
