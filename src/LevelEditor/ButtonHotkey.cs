/*
 * Invokes the sibling Button's onClick in the frame its key goes down, provided each requested
 * modifier is held. Modifiers not requested are not checked, so a binding without ctrl also fires
 * while ctrl is held.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
    [RequireComponent(typeof(Button))]
    public class ButtonHotkey : MonoBehaviour {
        public KeyCode key;

        public bool ctrl;
        public bool alt;
        public bool shift;

        private Button button;

        private void Awake() {
            button = GetComponent<Button>();
        }

        private void Update() {
            if (!Input.GetKeyDown(key)) return;
            if (ctrl) {
                // Command keys count as ctrl, so one binding covers both keyboards.
                var ctrlPressed = Input.GetKey(KeyCode.LeftControl)
                                  || Input.GetKey(KeyCode.RightControl)
                                  || Input.GetKey(KeyCode.LeftCommand)
                                  || Input.GetKey(KeyCode.RightCommand);
                if (!ctrlPressed) return;
            }

            if (alt) {
                var altPressed = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
                if (!altPressed) return;
            }

            if (shift) {
                var shiftPressed = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                if (!shiftPressed) return;
            }

            // Calls the listeners directly, without checking whether the button is interactable.
            button.onClick.Invoke();
        }
    }
}
