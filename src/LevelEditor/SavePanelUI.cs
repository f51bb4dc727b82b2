/*
 * Saves the level handed to enable as a .conduct file named after the text in the input field, and
 * reports the result in resultText.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;

namespace LevelEditor {
    public class SavePanelUI : MonoBehaviour {
        [SerializeField] private Text resultText;
        [SerializeField] private InputField inputField;
        [SerializeField] private Fade darken;

        private CustomLevel level;

        public event System.Action onBack;

        private void OnValidate() {
            if (resultText == null) {
                Debug.LogError("Missing text field assignment", this);
            }
            if (inputField == null) {
                Debug.LogError("Missing input field assignment", this);
            }
        }

        public void enable(CustomLevel level) {
            this.level = level;
            inputField.text = level.properties.name;
        }

        public void saveButtonPressed() {
            if (string.IsNullOrEmpty(inputField.text)) {
                resultText.text = "Please type in level name";
                return;
            }
            // only set name if there is no name
            if (string.IsNullOrEmpty(level.properties.name)) {
                level.properties.name = inputField.text;
            }
            // The file name comes from the field, not the level. Typing Loop saves to
            // IO.folderPath/Loop.conduct even when the level already has another name, which it
            // keeps.
            string path = IO.folderPath + Path.DirectorySeparatorChar + inputField.text + ".conduct";
            IO.saveLevel(path, level);
            // The localized message is formatted with the saved path as its argument.
            resultText.text = string.Format("level editor saved level at".localized(), path);
        }

        private void OnEnable() {
            darken.fadeIn();
        }

        public void backButtonPressed() {
            if (onBack != null) {
                onBack();
            }
            if (darken != null) {
                darken.fadeOut();
            }
            // Here the darkening fades out before the panel's own Pop runs, the reverse of the
            // properties panel.
            GetComponent<Pop>().perform(0, true); // fade out this ui
        }

    }
}
