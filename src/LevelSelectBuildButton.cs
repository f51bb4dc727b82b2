/*
 * Shows the level editor entry as locked or open, switching icon, localized caption and caption
 * colour together.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class LevelSelectBuildButton : MonoBehaviour
{
	[SerializeField] private Image icon;
	[SerializeField] private Text label;
	[SerializeField] private Button button;
	[SerializeField] private Sprite lockedIcon;
	[SerializeField] private Sprite unlockedIcon;

	public void setLocked(bool locked)
	{
		// Disabling the Button component stops clicks while locked; the caption then turns mid
		// grey (0.5, 0.5, 0.5).
		button.enabled = !locked;
		icon.sprite = locked ? lockedIcon : unlockedIcon;
		label.text = (locked ? "world locked" : "level editor open").localized();
		label.color = locked ? new Color(0.5f, 0.5f, 0.5f, 1.0f) : Color.white;
	}
}
