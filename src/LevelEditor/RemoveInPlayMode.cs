using UnityEngine;

namespace LevelEditor {
    /// <summary>
    /// Hides this object while the editor is in play mode and shows it again on return.
    /// </summary>
    public class RemoveInPlayMode : MonoBehaviour {
        [SerializeField] private EditorController editor;

        private void OnValidate() {
            if (editor == null) {
                // Auto-wires the scene's EditorController at edit time, because Awake subscribes
                // to it.
                editor = FindObjectOfType<EditorController>();
                if (editor == null) {
                    Debug.LogError("No EditorController in scene!");
                }
            }
        }

        private void Awake() {
            editor.onPlayModeChange += (bool inPlayMode) => { gameObject.SetActive(!inPlayMode); };
        }
    }
}
