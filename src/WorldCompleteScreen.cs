/*
 * Fills a world-complete banner with a localized trophy name built from the rating tier and the
 * trophy id.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class WorldCompleteScreen : MonoBehaviour
{
	[SerializeField] private Text title;
	[SerializeField] private Text subtitle;

	public void show(Rating rating, string trophyId) {
		// Example: twoStars with id x selects "silverify" to wrap the localized "trophy x", and
		// the subtitle key becomes "completed region 2".
		string formatString = rating == Rating.oneStar ? "bronzify" :
			rating == Rating.twoStars ? "silverify" :
			rating == Rating.threeStars ? "goldify" : null;
		string trophyDescription = ("trophy " + trophyId).localized();
		string trophyName = string.Format(formatString.localized(), trophyDescription);
		title.text = string.Format("trophy achieved".localized(), trophyName);
		subtitle.text = ("completed region " + ((int)rating)).localized();
	}
}
