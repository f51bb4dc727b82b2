/*
 * Registers an empty click listener on its Button at every enable.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WinButton : MonoBehaviour
{
    void OnEnable()
    {
        GetComponent<Button>().onClick.AddListener(delegate () {
		});
    }
}
