/*
 * Sets the mesh's shared material to the medal that matches the world's rating each time the
 * object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldTrophy : MonoBehaviour
{
	[SerializeField]
	private WorldId world;

	[SerializeField]
	private Material gold, silver, bronze, empty;

	private void OnEnable() {
		// The rating is recalculated on every enable, so the trophy reflects progress made since
		// it was last shown.
		Rating stars = Data.data().worldController.calculateRatingForWorld(world, false);
		MeshRenderer mesh = GetComponent<MeshRenderer>();
		switch (stars) {
			case Rating.notCompleted:
				mesh.sharedMaterial = empty;
				break;
			case Rating.oneStar:
				mesh.sharedMaterial = bronze;
				break;
			case Rating.twoStars:
				mesh.sharedMaterial = silver;
				break;
			case Rating.threeStars:
				mesh.sharedMaterial = gold;
				break;
		}
	}
}
