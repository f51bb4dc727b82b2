using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
    /// <summary>
    /// The editor's buttons: the piece palette and its tabs, delete, play, the properties and save
    /// panels, load and new level. EditorController handles the events raised here.
    /// </summary>
    public class LevelEditorUI : MonoBehaviour {
        [SerializeField] private PieceButtonUI pieceButtonPrefab;
        [SerializeField] private Transform pieceButtonParent;
        [SerializeField] private PieceTabUI[] tabs;
        [SerializeField] private MouseoverTextUI mouseoverTextUI;

        [Space, SerializeField] private GameObject toolbar;
        [SerializeField] private PropertiesPanelUI propertiesPanel;
        [SerializeField] private SavePanelUI savePanel;

        /// <summary>
        /// Must be assigned before a panel opens. It returns the level being edited.
        /// </summary>
        public Func<CustomLevel> getCustomLevelFunction;

        public event Action<bool> onPlayModeToggle;
        public event Action<Piece, bool> onPieceSelected;
        public event Action onDeleteSelected;
        public event Action<CustomLevel> onLevelLoaded;
        public event Action onNewLevel;

        private List<PieceButtonUI> pieceButtons = new List<PieceButtonUI>();
        private PieceButtonUI selectedButton;
        private bool inPlayMode;

        private void Start() {
            foreach (Piece piece in Pieces.pieces) {
                addPieceButton(piece, false);
                // A mirrored switch branches off to the other side, so it gets a button of its own.
                if (piece.type == PieceType.trackSwitch) {
                    addPieceButton(piece, true);
                }
            }
            foreach (PieceTabUI tab in tabs) {
                tab.GetComponent<Button>().onClick.AddListener(() => { selectTab(tab); });
            }
            selectTab(tabs[0]);

            // The toolbar is hidden while a panel is open.
            propertiesPanel.onBack += () => { toolbar.SetActive(true); };
            savePanel.onBack += () => { toolbar.SetActive(true); };
        }

        private void addPieceButton(Piece piece, bool flipped) {
            PieceButtonUI button = Instantiate(pieceButtonPrefab, pieceButtonParent);
            button.setPiece(piece, flipped);
            button.setMouseoverTextUI(mouseoverTextUI);
            if (!Data.data().pieceBundleUnlocked(piece.pieceBundle)) {
                button.setLocked();
            }
            button.button.onClick.AddListener(() => { pieceButtonPressed(button); });
            pieceButtons.Add(button);
        }

        /// <summary>
        /// Shows only the buttons of the tab's piece type.
        /// </summary>
        private void selectTab(PieceTabUI selectedTab) {
            foreach (PieceTabUI tab in tabs) {
                if (tab == selectedTab) {
                    tab.select();
                } else {
                    tab.deselect();
                }
            }
            foreach (PieceButtonUI button in pieceButtons) {
                button.gameObject.SetActive(button.piece.type == selectedTab.type);
            }
        }

        /// <summary>
        /// Selects the button's piece, or drops it when the button was already selected.
        /// </summary>
        private void pieceButtonPressed(PieceButtonUI button) {
            if (selectedButton == button) {
                deselectPiece();
                return;
            }
            if (selectedButton != null) {
                selectedButton.deselect();
            }
            selectedButton = button;
            button.select();
            onPieceSelected(button.piece, button.flipped);
        }

        private void deselectPiece() {
            if (selectedButton == null) {
                return;
            }
            selectedButton.deselect();
            selectedButton = null;
            onPieceSelected(null, false);
        }

        public void deleteButtonPressed() {
            deselectPiece();
            onDeleteSelected();
        }

        /// <summary>
        /// Switches between editing and playing; the game's return button calls it too.
        /// </summary>
        public void playButtonPressed() {
            deselectPiece();
            inPlayMode = !inPlayMode;
            onPlayModeToggle(inPlayMode);
        }

        public void propertiesButtonPressed() {
            deselectPiece();
            toolbar.SetActive(false);
            propertiesPanel.gameObject.SetActive(true);
            propertiesPanel.enable(getCustomLevelFunction());
        }

        public void saveButtonPressed() {
            deselectPiece();
            toolbar.SetActive(false);
            savePanel.gameObject.SetActive(true);
            savePanel.enable(getCustomLevelFunction());
        }

        public void loadLevel(string path) {
            onLevelLoaded(IO.loadLevel(path));
        }

        public void newLevelButtonPressed() {
            onNewLevel();
        }
    }
}
