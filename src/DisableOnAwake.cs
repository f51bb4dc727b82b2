/*
 * Deactivates its own GameObject in Awake, so the object starts inactive.
 */
using UnityEngine;

public class DisableOnAwake : MonoBehaviour {
    void Awake() {
        this.gameObject.SetActive(false);
    }
}
