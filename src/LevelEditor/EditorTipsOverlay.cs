/*
 * Fades the overlay out when clicked and, once disabled, marks in the save file that the editor
 * was visited.
 */
using UnityEngine;

namespace LevelEditor
{
    public class EditorTipsOverlay : MonoBehaviour
    {
        public void clicked()
        {
            GetComponent<Fade>().fadeOut();
        }

        private void OnDisable()
        {
            if (this)
            {
                Data.data().getSaveFile().didVisitEditor = true;
            }
        }

    }
}
