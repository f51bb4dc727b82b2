/*
 * Button for one PieceBundle theme. select and deselect swap the image between the bundle's
 * selected and deselected island sprites. setLocked shows an overlay with the bundle's sprite and
 * stops the button reacting to clicks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
    public class ThemeButtonUI : MonoBehaviour {
        [SerializeField] private PieceBundle _theme;

        [Space, SerializeField] private Button _button;

        [SerializeField] private Image img;
        [SerializeField] private Image lockedOverlay;
        [SerializeField] private Image lockedChest;

        public PieceBundle theme { get { return _theme; } }
        public Button button { get { return _button; } }

        private void OnValidate() {
            if (img == null) {
                Debug.LogError("Missing image assignment", this);
            }
            if (lockedOverlay == null) {
                Debug.LogError("Missing image assignment", this);
            }
            if (lockedChest == null) {
                Debug.LogError("Missing image assignment", this);
            }
        }

        public void select() {
            img.sprite = _theme.selectedIslandSprite;
        }

        public void deselect() {
            img.sprite = _theme.deselectedIslandSprite;
        }

        public void setLocked() {
            lockedChest.sprite = _theme.sprite;
            lockedOverlay.gameObject.SetActive(true);
            // Disabling the Button component rather than the GameObject leaves the button visible
            // under its overlay while it ignores clicks.
            _button.enabled = false;
        }

    }

}
