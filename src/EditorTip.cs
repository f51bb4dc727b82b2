/*
 * Sets a label at start to the localized text for a key, passing the key itself as the extra
 * argument.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class EditorTip : MonoBehaviour {
    [SerializeField] private string localizationKey;
    [SerializeField] private Text textLabel;


    private void Start() {
        textLabel.text = localizationKey.localized(localizationKey);
    }
}
