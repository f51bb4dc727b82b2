/*
 * Builds the language picker by cloning a prototype button for each configured choice; picking one
 * applies the language to both the localization manager and saved data, then moves on to level
 * select.
 */
using System;
using UnityEngine;

public class LanguageScreen : MonoBehaviour {
    [SerializeField] private ChangeScene  changeScene;
    [SerializeField] private LanguageButton prototype;
    [SerializeField] private LanguageChoice[] choices;

    [Serializable]
    public struct LanguageChoice {
        public SystemLanguage language;
        public string languageId;
        public Sprite flag;
    }

    public void setLanguage(SystemLanguage language) {
        LocalizationManager.get().setLanguage(language);
        Data.data().setLanguage(language);
        changeScene.goToLevelSelect(false);
    }

    private void OnEnable() {
        var parent = prototype.transform.parent;
        for (int i = 0; i < choices.Length; i++) {
            // Clones share the prototype's parent, so they appear in the same layout in choice
            // order.
            var languageButton = Instantiate(prototype, parent);
            var choice = choices[i];
            languageButton.setLanguage(choice.language, choice.languageId, choice.flag, setLanguage);
        }
        // Removing the template leaves only the clones in the list.
        Destroy(prototype.gameObject);
    }

    /// <summary>
    /// Linear scan returning the first matching choice's flag, or null when the language is not
    /// configured.
    /// </summary>
    public Sprite flagForLanguage(SystemLanguage language) {
        for (int i = 0; i < choices.Length; i++) {
            if (choices[i].language == language) {
                return choices[i].flag;
            }
        }
        return null;
    }
}
