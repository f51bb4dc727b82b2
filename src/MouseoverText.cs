using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows its text in the shared mouseover label while the pointer is over this object.
/// </summary>
public class MouseoverText : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	public MouseoverTextUI mouseoverTextUI;
	public string text;

	public void OnPointerEnter(PointerEventData eventData) {
		mouseoverTextUI.show(text);
	}

	public void OnPointerExit(PointerEventData eventData) {
		mouseoverTextUI.hide();
	}
}
