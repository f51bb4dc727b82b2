/*
 * Shows a world-unlock button in one of three states, unavailable, locked or unlockable, based on
 * isAvailable and isUnlockable. It shows a localized title and subtitle, a price or a free label,
 * and a grey background when unavailable. setState changes only the arguments it is given and then
 * redraws through updateDisplay. The button is clickable only when the world is both available and
 * unlockable, and buttonClicked forwards clicks to onClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RegionUnlockButton : MonoBehaviour
{
	[HideInInspector] public bool isAvailable = true;
	[HideInInspector] public bool isUnlockable = true;

	[HideInInspector] public bool isSeasonal = false;

	[HideInInspector] public bool requiresTrophies = false;

	[HideInInspector] public int price;

	[SerializeField] private Text title;
	[SerializeField] private Text subtitle;
	[SerializeField] private Text amount;
	[SerializeField] private Button button;
	[SerializeField] private GameObject coin;
	[SerializeField] private Image background;
	[SerializeField] private Fade finger;

	[SerializeField] private Sprite giftIcon;
	[SerializeField] private Sprite coinIcon;

	public UnityEvent onClick = new UnityEvent();

	/// <summary>
	/// Null arguments keep the current values, so setState(price: 100) changes only the price
	/// before redrawing.
	/// </summary>
	public void setState(bool? isSeasonal = null, bool? isAvailable = null, bool? isUnlockable = null, int? price = null, bool? requiresTrophies = null)
	{
		if (isSeasonal != null)
		{
			this.isSeasonal = isSeasonal.Value;
		}
		if (isAvailable != null)
		{
			this.isAvailable = isAvailable.Value;
		}
		if (isUnlockable != null)
		{
			this.isUnlockable = isUnlockable.Value;
		}
		if (price != null)
		{
			this.price = price.Value;
		}
		if (requiresTrophies != null)
		{
			this.requiresTrophies = requiresTrophies.Value;
		}
		updateDisplay();
	}

	public void updateDisplay()
	{
		title.text = titleTextKey().localized();
		setSubtitle(subtitleTextKey());
		coin.SetActive(isAvailable);

		amount.text = priceString();
		background.color = backgroundColor();

		coin.gameObject.SetActive(isAvailable);
		amount.gameObject.SetActive(isAvailable);
		// Disabling the Button component, not the object, keeps the button visible but ignores
		// clicks.
		button.enabled = isAvailable && isUnlockable;
		title.alignment = isAvailable ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
		subtitle.alignment = isAvailable ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
	}

	private string titleTextKey()
	{
		if (!isAvailable)
		{
			// Availability is checked first, so an unavailable world reads as unavailable whatever
			// isUnlockable says.
			return "world unavailable";
		} else if (!isUnlockable)
		{
			return "world locked";
		} else
		{
			return "world unlock";
		}
	}
	private string subtitleTextKey()
	{
		// Trophies matter only for unavailable worlds. An unlockable world returns null, which
		// hides the subtitle.
		if (!isAvailable && requiresTrophies)
		{
			return "world unavailable unlock trophies";
		} else if (!isAvailable)
		{
			return "world unavailable unlock nearby";
		} else if (!isUnlockable)
		{
			return "world locked gain more coins";
		}
		return null;
	}

	private string priceString()
	{
		// A price of 0 shows the localized free text. Other prices use thousands separators for
		// the current culture, for example 12500 as 12,500.
		if (price == 0)
		{
			return "world seasonal free".localized();
		}

		return price.ToString("N0");
	}

	private Color backgroundColor()
	{
		if (!isAvailable)
		{
			return new Color(0.8f, 0.8f, 0.8f);
		}

		return Color.white;
	}

	/// <summary>
	/// Sets the title and a red price colour directly, without updateDisplay. A later updateDisplay
	/// replaces the title but leaves the colour.
	/// </summary>
	public void setSeasonal(bool seasonal)
	{
		this.title.text = seasonal ? "world seasonal".localized() : "world unlock".localized();
		amount.color = new Color(0.75f, 0.1f, 0.1f);
	}

	private void setSubtitle(string key)
	{
		// The subtitle object is hidden when there is no key, so its old text is not shown.
		subtitle.gameObject.SetActive((key != null));
		if (key == null)
		{
			return;
		}

		subtitle.text = key.localized();
	}

	public void showFinger()
	{
		finger.gameObject.SetActive(true);
	}

	public void buttonClicked()
	{
		onClick.Invoke();
	}
}
