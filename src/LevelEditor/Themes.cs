/*
 * Publishes the assigned PieceBundles as a static themes array set in Awake, so it is null before
 * this component wakes. In the editor, an empty list logs an error.
 */
using UnityEngine;

namespace LevelEditor {
    public class Themes : MonoBehaviour {
        [SerializeField] private PieceBundle[] bundles;

        static PieceBundle[] _themes;
        public static PieceBundle[] themes { get { return _themes; } }

        private void OnValidate() {
            if (bundles.Length == 0) {
                Debug.LogError("No piece bundles assigned!", this);
                return;
            }
        }

        private void Awake() {
            _themes = bundles;
        }

    }

}
