/*
 * Sets up one language option: its flag, a title in the current language, a subtitle in the
 * option's own language, and a click that reports that language.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour {
	[SerializeField] private Button button;
	[SerializeField] private Text title;
	[SerializeField] private Text subtitle;
	[SerializeField] private Image flag;

	public void setLanguage(SystemLanguage language, string languageId, Sprite flag, UnityAction<SystemLanguage> onClick) {
		// AddListener adds rather than replaces, so each setLanguage call adds another handler.
		button.onClick.AddListener(()=> {
			onClick(language);
		});
		this.flag.sprite = flag;
		var localizationKey = "settings language " + languageId;
		title.text = localizationKey.localized();
		// Same key, read from the chosen language's localization rather than the active one.
		subtitle.text = LocalizationManager.get().getLocalization(language).localizedString(localizationKey);
	}
}
