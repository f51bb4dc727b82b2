/*
 * On Start, shows one trophy per configured world, based on the rating WorldController calculates
 * for it. Trophies for worlds that are not completed are hidden. The others get a bronze, silver
 * or gold material by star count and a random shine offset.
 */
using System;
using UnityEngine;

public class TrophiesController : MonoBehaviour
{
	[SerializeField] private WorldController worldController;
	[SerializeField] private Material bronze;
	[SerializeField] private Material silver;
	[SerializeField] private Material gold;
	[SerializeField] private TrophyAndWorldId[] trophies;

	void Start()
	{
		// The loop counts from 1 but reads index i - 1, so each entry is visited once, in array
		// order.
		for (int i = 1, len = trophies.Length; i <= len; i++)
		{
			var trophyAndId = trophies[i - 1];
			this.updateTrophy(trophyAndId.trophy, trophyAndId.worldId);
		}
	}

	private void updateTrophy(MeshRenderer trophy, WorldId worldId)
	{
		var rating = this.worldController.calculateRatingForWorld(worldId, false);
		// Relies on Rating ordering: any value above notCompleted shows the trophy.
		trophy.gameObject.SetActive(rating > Rating.notCompleted);

		// A rating outside these three cases leaves the renderer's current material unchanged.
		switch (rating)
		{
			case Rating.oneStar:
				trophy.material = this.bronze;
				break;
			case Rating.twoStars:
				trophy.material = this.silver;
				break;
			case Rating.threeStars:
				trophy.material = this.gold;
				break;
		}
		// Runs for hidden trophies too, giving every trophy a different shine phase.
		trophy.material.SetFloat("_ShineOffset", UnityEngine.Random.Range(0f, 1f));
	}

	[Serializable]
	struct TrophyAndWorldId
	{
		public MeshRenderer trophy;
		public WorldId worldId;
	}
}
