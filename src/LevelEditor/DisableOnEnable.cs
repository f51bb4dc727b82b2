/*
 * Turns the listed behaviours off while this component is enabled and back on when it is disabled.
 */
using UnityEngine;

namespace LevelEditor {
    public class DisableOnEnable : MonoBehaviour {
        public MonoBehaviour[] toDisable;
        private void OnEnable() {
            foreach(var behaviour in toDisable) {
                behaviour.enabled = false;
            }
        }
        private void OnDisable() {
            foreach(var behaviour in toDisable) {
                // Skips entries that are already destroyed.
                if(!behaviour)
                    continue;
                behaviour.enabled = true;
            }
        }
    }
} // namespace LevelEditor
