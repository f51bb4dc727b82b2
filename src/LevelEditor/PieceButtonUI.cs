/*
 * Drives one piece button in the editor palette. setPiece stores the piece and its flip state,
 * builds the thumbnail and builds the hover label. select and deselect recolour the background,
 * which Awake sets to the deselected colour. setPiece must run before setMouseoverTextUI, which
 * copies the stored label. It must also run before setLocked, which reads the piece's bundle
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {

    public class PieceButtonUI : MonoBehaviour {

        [SerializeField] private Button _button;
        [SerializeField] private Image background;
        [SerializeField] private Image thumbnail;
        [SerializeField] private Image lockedOverlay;
        [SerializeField] private Image lockedChest;
        [SerializeField] private MouseoverText mouseoverText;


        private Piece _piece;
        private bool _flipped;
        private string _text;

        [Space, SerializeField] private Color selectedColor = Color.green;
        [SerializeField] private Color deselectedColor = Color.grey;

        public Piece piece { get { return _piece; } }
        public bool flipped { get { return _flipped; } }
        public Button button { get { return _button; } }

        private void Awake() {
            background.color = deselectedColor;
        }

        public void setPiece(Piece piece, bool flipped = false) {
            _piece = piece;
            _flipped = flipped;
            setThumbnail(piece.thumbnail, flipped);
            // The label is the piece's editor name. Only flipped buttons get a localized suffix,
            // added after a space.
            _text = piece.editorName + (flipped ? " " + "level editor flipped".localized() : string.Empty);
        }

        public void setMouseoverTextUI(MouseoverTextUI mouseover) {
            this.mouseoverText.mouseoverTextUI = mouseover;
            this.mouseoverText.text = _text;
        }

        /// <summary>
        /// Shows the overlay with the bundle's sprite and disables the Button component so clicks
        /// are ignored. Calling setMouseoverTextUI afterwards puts the piece label back over the
        /// locked text.
        /// </summary>
        public void setLocked() {
            lockedOverlay.gameObject.SetActive(true);
            lockedChest.sprite = _piece.pieceBundle.sprite;
            _button.enabled = false;
            this.mouseoverText.text = "level editor locked".localized();
        }

        public void select() {
            background.color = selectedColor;
        }

        public void deselect() {
            background.color = deselectedColor;
        }

        private void setThumbnail(Texture2D texture, bool flipped = false) {
            // The sprite covers the whole texture with its pivot at the centre, so the -1 x scale
            // below mirrors the thumbnail in place.
            Sprite thumb = Sprite.Create(texture, new Rect(0f, 0f, piece.thumbnail.width, piece.thumbnail.height), new Vector2(0.5f, 0.5f));
            thumbnail.sprite = thumb;
            if (flipped) {
                thumbnail.rectTransform.localScale = new Vector3(-1, 1, 1);
                thumbnail.rectTransform.localRotation = Quaternion.Euler(0, 0, piece.flippedThumbnailRotation);
            }

        }
    }

}
