/*
 * Tab for one PieceType in the editor palette. select and deselect set both the tab background and
 * its label to the selected or deselected colours.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {

    public class PieceTabUI : MonoBehaviour {
        [SerializeField] private Image background;
        [SerializeField] private Text text;

        public PieceType type;

        [SerializeField] private Color textSelectedColor = Color.green;
        [SerializeField] private Color textDeselectedColor = Color.grey;
        [SerializeField] private Color backgroundSelectedColor = Color.green;
        [SerializeField] private Color backgroundDeselectedColor = Color.grey;

        /// <summary>
        /// Fills in unassigned references from this object's Image and the first Text among its
        /// children, so the colour calls have targets.
        /// </summary>
        private void OnValidate() {
            if (background == null) {
                background = GetComponent<Image>();
            }
            if (text == null) {
                text = GetComponentInChildren<Text>();
            }
        }

        public void select() {
            this.background.color = backgroundSelectedColor;
            this.text.color = textSelectedColor;
        }

        public void deselect() {
            this.background.color = backgroundDeselectedColor;
            this.text.color = textDeselectedColor;
        }
    }
}
