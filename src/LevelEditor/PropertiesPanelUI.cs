/*
 * Edits a CustomLevel's name, passenger target, time limit and theme. enable must run first: it
 * stores the level, fills the fields and locks theme buttons whose bundle id is not in the save
 * file's unlocked list. It also selects the button for the current theme. The field listeners
 * hooked in Awake and the theme buttons hooked in Start then write straight into that level. The
 * back button raises onBack before the panel fades out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LevelEditor {
    public class PropertiesPanelUI : MonoBehaviour {
        [SerializeField] private InputField levelNameField;
        [SerializeField] private InputField passengerGoalField;
        [SerializeField] private InputField timeLimitField;
        [SerializeField] private ThemeButtonUI[] themeButtons;

        // used to fade in
        [SerializeField] private Fade darken;

        private ThemeButtonUI selectedButton;

        private CustomLevel level;

        public event System.Action onBack;

        private void OnValidate() {
            if (levelNameField == null) {
                Debug.LogError("Missing text field assignment", this);
            }
            if (passengerGoalField == null) {
                Debug.LogError("Missing input field assignment", this);
            }
            if (timeLimitField == null) {
                Debug.LogError("Missing input field assignment", this);
            }
        }

        private void Awake() {
            levelNameField.onEndEdit.AddListener(levelNameField_onEndEdit);
            passengerGoalField.onEndEdit.AddListener(passengerGoalField_onEndEdit);
            timeLimitField.onEndEdit.AddListener(timeLimitField_onEndEdit);
        }

        private void Start() {
            setupThemeButtons();
        }

        /// <summary>
        /// An empty name is ignored, so the level keeps its previous name.
        /// </summary>
        private void levelNameField_onEndEdit(string input) {
            if (string.IsNullOrEmpty(input)) {
                return;
            }
            level.properties.name = input;
        }

        private void passengerGoalField_onEndEdit(string input) {
            if (string.IsNullOrEmpty(input)) {
                return;
            }
            try {
                // Text that is not an integer, such as "12a", or that is beyond int range throws
                // and is ignored, leaving the previous target. Text such as "-5" parses and is
                // stored.
                int passengerTarget = int.Parse(input);
                level.properties.passengerTarget = passengerTarget;
            } catch (System.FormatException) {
            } catch (System.OverflowException) {
            }
        }

        private void timeLimitField_onEndEdit(string input) {
            if (string.IsNullOrEmpty(input)) {
                return;
            }
            try {
                // Same rules as the passenger goal: unparsable or out-of-range text leaves the old
                // time limit.
                int timeLimit = int.Parse(input);
                level.properties.timeLimit = timeLimit;
            } catch (System.FormatException) {
            } catch (System.OverflowException) {
            }
        }

        private void setupThemeButtons() {
            foreach (ThemeButtonUI button in themeButtons) {
                // Each lambda captures its own loop button, so the click passes the right one.
                button.button.onClick.AddListener(() => { themeButtonPressed(button); });
            }
        }

        private void themeButtonPressed(ThemeButtonUI button) {
            // Relies on enable having set selectedButton and level.
            selectedButton.deselect();
            button.select();
            selectedButton = button;
            level.theme = button.theme;

        }

        public void enable(CustomLevel level) {
            this.level = level;
            levelNameField.text = level.properties.name;
            passengerGoalField.text = level.properties.passengerTarget.ToString();
            timeLimitField.text = level.properties.timeLimit.ToString();

            List<string> pieceBundles = Data.data().getSaveFile().pieceBundlesUnlocked;
            // Cleared first so that selectedButton is set only if an unlocked button matches the
            // level's theme.
            this.selectedButton = null;
            foreach (ThemeButtonUI button in themeButtons) {
                if (!pieceBundles.Contains(button.theme.id)) {
                    button.setLocked();
                } else {
                    button.deselect();
                    if (button.theme == level.theme) {
                        button.select();
                        this.selectedButton = button;
                    }
                }
            }
            // if no theme was pre-selected
            if (selectedButton == null) {
                // With no match, the first theme button is selected and its theme is written to
                // the level, so themeButtons needs at least one entry.
                this.selectedButton = themeButtons[0]; // select first theme
                selectedButton.select();
                level.theme = selectedButton.theme;
            }

        }

        private void OnEnable() {
            darken.fadeIn();
        }

        public void backButtonPressed() {
            if (onBack != null) {
                onBack();
            }
            GetComponent<Pop>().perform(0f, true); // fade out this ui
            if (darken != null) {
                darken.fadeOut();
            }
        }

    }
}
