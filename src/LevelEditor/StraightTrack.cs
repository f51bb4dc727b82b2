/*
 * Keeps a reference to the object's required BoxCollider, taken from the same object when it is
 * left unassigned in the inspector.
 */
using UnityEngine;

namespace LevelEditor {
    [RequireComponent(typeof(BoxCollider))]
    public class StraightTrack : MonoBehaviour {
        public BoxCollider boxCollider;

        private void OnValidate() {
            if (boxCollider == null) {
                boxCollider = GetComponent<BoxCollider>();
            }
        }

        // cheap
        public bool overlapsWith(BoxCollider other) {
            return true;
        }

    }

}
