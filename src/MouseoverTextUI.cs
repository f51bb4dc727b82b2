using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label that follows the mouse while a MouseoverText shows its text in it.
/// </summary>
public class MouseoverTextUI : MonoBehaviour {
	[SerializeField] private Text label;

	public void show(string text) {
		label.text = text;
		gameObject.SetActive(true);
	}

	public void hide() {
		gameObject.SetActive(false);
	}

	private void Update() {
		transform.position = Input.mousePosition;
	}
}
