/*
 * Drives a single OutlineEffect that outlines one object at a time, colored by the requested type.
 * Outlining a new object replaces the previous one.
 */
using UnityEngine;

namespace LevelEditor
{
    public class EditorOutline : MonoBehaviour
    {
        [SerializeField]
        private OutlineEffect outlineEffect;

        [SerializeField]
        private Color interactionOutlineColor;
        [SerializeField]
        private Color deleteOutlineColor;

        public enum OutlineType
        {
            interaction,
            deletion
        }

        public void outlineObject(GameObject target, OutlineType type)
        {
            switch (type)
            {
                case OutlineType.interaction:
                    outlineEffect.setColor(interactionOutlineColor);
                    break;

                case OutlineType.deletion:
                    outlineEffect.setColor(deleteOutlineColor);
                    break;

            }

            // Assigning the target moves the single outline; removeOutline clears it by setting
            // the target to null.
            outlineEffect.target = target;
        }

        public void removeOutline()
        {
            outlineEffect.target = null;
        }

    }

}
