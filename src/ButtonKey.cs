/*
 * Fires the sibling Button's click listeners when the configured key goes down, unless its object
 * is inactive or the Button is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public sealed class ButtonKey : MonoBehaviour
{
  [SerializeField] private KeyCode key;
  
  private void Update()
  {
    if (Input.GetKeyDown(key))
    {
      if (!this.gameObject.activeInHierarchy)
      {
        return;
      }
      
      var button = GetComponent<Button>();
      
      if (!button.enabled)
      {
        return;
      }
      
      // Calls the listeners directly, with no pointer event or press transition.
      button.onClick.Invoke();
    }
  }
}
