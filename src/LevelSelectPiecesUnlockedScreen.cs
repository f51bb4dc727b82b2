/*
 * Fills the unlock screen with a localized title, a piece count and up to three preview images.
 * OnEnable hides all three image containers, so images must be set after the screen is activated.
 * Each setImage call assigns its texture and shows its container, and unset slots stay hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class LevelSelectPiecesUnlockedScreen : MonoBehaviour
{
	[SerializeField] private Text titleLabel;
	[SerializeField] private Text subtitleLabel;
	[SerializeField] private Pop container1;
	[SerializeField] private Pop container2;
	[SerializeField] private Pop container3;
	[SerializeField] private RawImage image1;
	[SerializeField] private RawImage image2;
	[SerializeField] private RawImage image3;

	private void OnEnable()
	{
		container1.gameObject.SetActive(false);
		container2.gameObject.SetActive(false);
		container3.gameObject.SetActive(false);
	}

	public void setFirstUnlock(bool firstUnlock)
	{
		var key = firstUnlock ? "level editor unlocked" : "level editor package unlocked";
		titleLabel.text = key.localized();
	}

	public void setPiecesUnlocked(int count)
	{
		// The localized template receives count as argument {0}.
		subtitleLabel.text = string.Format("level editor added pieces".localized(), count);
	}

	public void setImage1(Texture2D texture)
	{
		image1.texture = texture;
		container1.gameObject.SetActive(true);
	}

	public void setImage2(Texture2D texture)
	{
		image2.texture = texture;
		container2.gameObject.SetActive(true);
	}

	public void setImage3(Texture2D texture)
	{
		image3.texture = texture;
		container3.gameObject.SetActive(true);
	}
}
