using UnityEngine;

/// <summary>
/// Shows the unlock button over the selected locked world. The button's onClick is wired in the
/// scene to LevelSelectController.unlockSelectedWorld.
/// </summary>
public sealed class RegionUnlockPanel : MonoBehaviour
{
	[SerializeField] private RegionUnlockButton button;

	/// <summary>
	/// A special offer shows as seasonal, and the rocket world asks for trophies while unavailable.
	/// </summary>
	public void showButton(GameObject world, bool available, bool specialOffer, bool affordable, int price, bool rocketWorld)
	{
		button.GetComponent<FloatingUI>().attachTo(world);
		button.gameObject.SetActive(true);
		button.setState(specialOffer, available, affordable, price, rocketWorld);
	}

	public void hideButton()
	{
		button.gameObject.SetActive(false);
	}
}
