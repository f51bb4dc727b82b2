/*
 * Fills the depot info panel for the selected train and shows it with a Pop the first time it is
 * called while inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class DepotTrainInfo : MonoBehaviour
{
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text country;
	[SerializeField]
	private Text year;
	[SerializeField]
	private Image countryFlag;
	
	public void setData (string title, string country, string year, Sprite countryFlag)
	{
		if (!gameObject.activeSelf) {
			gameObject.SetActive (true);
			GetComponent<Pop> ().perform (0);
		}

		this.title.text = title;
		// The country name is looked up under "country " plus the train's country, e.g. key
		// "country sweden"; the year is appended without localization.
		this.country.text = "depot country".localized() + ("country " + country).localized ();
		this.year.text = "depot year".localized() + year;
		this.countryFlag.sprite = countryFlag;
	}
}
