/*
 * Toggles the target on or off each time the chosen key is pressed, judged by activeInHierarchy.
 */
using UnityEngine;

namespace LevelEditor
{
    public class EnableOnKey : MonoBehaviour
    {
        public KeyCode key;
        public GameObject target;

        private void Update()
        {
            if (Input.GetKeyDown(key))
            {
                target.SetActive(!target.activeInHierarchy);
            }
        }
    }
}
