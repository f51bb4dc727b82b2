/*
 * Holds the level table and derives from it the world list, per-world settings, level
 * accessibility and progression. A level is accessible when every dependency has a stored rating
 * other than notCompleted, and nextLevel and suggestedLevelInLevels build on that to choose where
 * the player goes next. World ratings are the minimum over a world group, and the trophy and
 * completion checks compare them with ratings stored in Data.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldController : MonoBehaviour
{
	[SerializeField]
    public Level[] levels;
	[SerializeField]
	public WorldId[] worlds;

	[SerializeField]
	private WorldData[] worldData;

	[System.Serializable]
	public struct WorldData
	{
		public WorldId world;
		public AudioClip music;
		public AudioClip ambience;
		public HatTheme hats;
		public string unlockTrainId;
	}

	public WorldData worldDataForId(WorldId worldId) {
		for (var i = 0; i < worldData.Length; i++) {
			if (worldData [i].world == worldId) {
				return worldData [i];
			}
		}
		// Unknown worlds fall back to the first entry, so the array needs at least one entry.
		return worldData [0];
	}

	public WorldId? worldIdForLevel (LevelId id) {
		for (int i = 0; i < levels.Length; i++) {
			if (levels [i].levelId == id) {
				return levels [i].worldId;
			}
		}
		return null;
	}

	void OnValidate() {
		worlds = generateWorldList ();
	}

	/// <summary>
	/// Worlds appear once each, in order of first use in levels; level world ids 2, 2, 4, 2 give
	/// [2, 4].
	/// </summary>
	private WorldId[] generateWorldList() {
		var worldIds = new List<WorldId>();
		for(var i = 0; i < levels.Length; i++) {
			WorldId worldId = levels [i].worldId;
			if (worldIds.Contains (worldId)) {
				continue;
			}
			worldIds.Add (worldId);
		}
		return worldIds.ToArray ();
	}

	public bool levelIdIsValid (LevelId id) {
		foreach (var level in levels) {
			if (level.levelId == id) {
				return true;
			}
		}
		return false;
	}

	public Level levelForId (LevelId id) {
		foreach (var level in levels) {
			if (level.levelId == id) {
				return level;
			}
		}
		Debug.Log ("Level not found for ID: " + id);
		return null;
	}

	public bool levelAccessible (LevelId id) {
		var level = levelForId (id);
		// An id missing from the level table counts as accessible.
		if (level == null) {
			return true;
		}
		return levelAccessible (level);
	}

	public bool levelAccessible (Level level) {
		for (int i = 0; i < level.dependencies.Length; i++) {
			if (Data.data().getRating(level.dependencies [i]) == Rating.notCompleted) {
				return false;
			}
		}
		return true;
	}

    public LevelId? nextLevel (LevelId from) {
		var level = nextLevel (levelForId (from));
		return level == null ? (LevelId?) null : level.levelId;
	}

	// Returns a level that doesn't have any dependecies from level that hasn't been completed yet
	// Returns null if no such level exists
	public Level nextLevel (Level from) {
		// If the direct next level is blocked, the method walks back through dependencies other
		// than from. It returns the first accessible one and otherwise follows the last blocked
		// one scanned. Example: from A, next level C needs A and B, and B needs an uncompleted B0
		// with no dependencies; C and B are blocked, so B0 is returned.
		if (!from.nextLevel.HasValue) {
			return null;
		}
		var level = levelForId (from.nextLevel.Value);
		if (levelAccessible (level)) {
			return level;
		}

		while (level != null) {
			Level next = null;
			foreach (var dependencyLevelId in level.dependencies) {
				if (dependencyLevelId != from.levelId) {
					var dependency = levelForId (dependencyLevelId);
					if (levelAccessible (dependency)) {
						return dependency;
					}
					next = dependency;
				}
			}
			level = next;
		}
		// May never happen
		return null;
	}

	public LevelId? suggestedLevelInLevels (LevelId[] levelIds) {
		var data = Data.data();
		LevelId? lastAccessibleLevel = null;
		// Returns the first accessible level that is not completed, else the last accessible one,
		// else null; for [completed, completed, blocked] it returns the second.
		for (int i = 0; i < levelIds.Length; i++) {
			var levelId = levelIds [i];
			if (!levelAccessible (levelId)) {
				continue;
			}
			if (data.getRating (levelId) == Rating.notCompleted) {
				return levelId;
			}
			lastAccessibleLevel = levelId;
		}
		return lastAccessibleLevel;
	}

	// Return the minimum rating of any level in this world
	public Rating calculateRatingForWorld (WorldId worldId, bool getChildRatings = false)
	{
		// Without getChildRatings, a child world is redirected to its parent, so every world in a
		// group reports the group rating; recursive calls pass true so a child never redirects
		// back to its parent.
		if (!getChildRatings)
		{
			WorldId? parentWorld = WorldId.parentWorldId(worldId);
			if (parentWorld != null)
			{
				return calculateRatingForWorld((WorldId)parentWorld, false);
			}
		}
	
		Rating? minRating = null;
		for (int i = 0; i < levels.Length; i++)
		{
			Level level = levels[i];
			if (level.worldId == worldId)
			{
				var levelRating = Data.data().getRating(level.levelId);
				if (minRating == null || levelRating < (Rating)minRating)
				{
					minRating = levelRating;
				}
			}
		}

		var worlds = WorldId.allWorlds();
		for (var i = 0; i < worlds.Length; i ++)
		{
			WorldId? parent = WorldId.parentWorldId(worlds[i]);
			if (parent != null && (WorldId)parent == worldId)
			{
				var childRating = calculateRatingForWorld(worlds[i], true);
				if (minRating == null || childRating < (Rating)minRating)
				{
					minRating = childRating;
				}
			}
		}

		// With no matching levels and no child worlds, the result is notCompleted.
		return minRating != null ? (Rating) minRating : Rating.notCompleted;
	}

    public struct WorldWithRating
    {
        public WorldId world;
        public Rating rating;
    }

    /// <summary>
    /// Reports only the first world whose rating rose above its stored rating and is at least oneStar.
    /// </summary>
    public WorldWithRating? checkForTrophy()
    {
        // Uses the world list built by OnValidate, and a child world reports its group's rating.
        // For example, a stored oneStar and a computed twoStars yields a result.
        var worlds = this.worlds;
        var count = worlds.Length;
        for (var i = 0; i < count; i++)
        {
            var world = worlds[i];
            var oldWorldRating = Data.data().ratingForWorld(world);
            var newWorldRating = calculateRatingForWorld(world);
            if (newWorldRating >= Rating.oneStar && newWorldRating > oldWorldRating) {
                // Atleast one level is completed with atleast one star.
                return new WorldWithRating() { world = world, rating = newWorldRating };
            }
		}
        return null;
    }

    private bool worldHasBeenCompleted(WorldId world)
    {
        var completedRating = calculateRatingForWorld(world, false);
        var oldRating = Data.data().ratingForWorld(world);
        // Counts only when the computed rating has risen above the stored one and is also above
        // notCompleted.
        if (oldRating >= completedRating)
        {
            return false;
        }

        // There's at least one level completed in this world
        return completedRating > Rating.notCompleted;
    }

    public WorldId? checkForCompletedWorld()
    {
        var count = worlds.Length;
        for (int i = 0; i < count; i++)
        {
            var world = worlds[i];
            // Only valid ids of worlds without a parent are checked, so a world group is reported
            // through its parent.
            if (!world.validate() || WorldId.parentWorldId(world) != null)
            {
                continue;
            }
            if (worldHasBeenCompleted(world))
            {
                return world;
            }
        }
        return null;
    }
}
