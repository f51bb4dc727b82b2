/*
 * Holds a Collider reference, filled in the editor with this GameObject's own collider when left
 * unset.
 */
using UnityEngine;

namespace LevelEditor
{
    [RequireComponent(typeof(Collider))]
    public class EditorSubstitueCollider : MonoBehaviour
    {
        public Collider assignedCollider;

        private void OnValidate()
        {
            if (assignedCollider == null)
            {
                assignedCollider = GetComponent<Collider>();
            }
        }
    }

}
