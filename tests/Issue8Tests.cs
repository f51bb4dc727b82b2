/*
 * Checks that a cloud sync merges local and cloud progress in both directions. The test seeds
 * local ratings, unlocks and coins, then installs a HeldCloud that reports one pending update and
 * runs a frame. It then expects each side to hold the better rating per level and world, the union
 * of unlocks, and coins summed over devices. HeldCloud only stores strings in a dictionary, so
 * every check reads back exactly what the sync wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class Issue8Tests : IDisposable
{
    /// <summary>Stands in for a platform cloud: holds values and reports updates once when told to.</summary>
    class HeldCloud : CloudInterface
    {
        public Dictionary<string, string> values = new Dictionary<string, string>();
        public bool updates;
        public void setCloudValue(string key, string value) { values[key] = value; }
        public string cloudValue(string key) { string value; return values.TryGetValue(key, out value) ? value : null; }
        /// <summary>
        /// Returns the flag and clears it in one call, so a pending update is reported to exactly
        /// one poll and later polls see false.
        /// </summary>
        public bool hasCloudUpdates() { bool reported = updates; updates = false; return reported; }
    }

    /// <summary>
    /// xUnit builds a new instance per test, so Game.reset runs before every test.
    /// </summary>
    public Issue8Tests() { Game.reset(); }

    /// <summary>
    /// Removes the "coins_cloud" PlayerPrefs key after each test so its value can't leak into the
    /// next test.
    /// </summary>
    public void Dispose() { PlayerPrefs.DeleteKey("coins_cloud"); }

    [Fact]
    public void syncTakesTheBetterProgressOfEitherSideAndTheCoinsOfOtherDevices()
    {
        var data = Data.data();
        var first = new LevelId(WorldId.grasslandsWorld, 1);
        var second = new LevelId(WorldId.grasslandsWorld, 2);
        data.setRating(first, Rating.twoStars);
        data.setRatingForWorld(WorldId.grasslandsWorld, Rating.oneStar);
        data.setWorldUnlocked(WorldId.winterWorld);
        data.setTrainUnlocked("hst");
        data.changeCoins(30);
        // Checks the local baseline before any cloud exists: 30 coins and two stars for the first
        // level.
        Game.frames(3);
        Assert.Equal(30, data.loadCoins());
        Assert.Equal(Rating.twoStars, data.getRating(first));

        var cloud = new HeldCloud { updates = true };
        // The cloud holds one star for the first level, below the local two, and three stars for
        // the second, which is unrated locally; afterwards the first keeps two stars and the
        // second takes three.
        cloud.values["level_rating_" + first] = "" + (int)Rating.oneStar;
        cloud.values["level_rating_" + second] = "" + (int)Rating.threeStars;
        cloud.values["world_rating_" + WorldId.winterWorld.id] = "" + (int)Rating.twoStars;
        cloud.values["world_unlocked_" + WorldId.tropicalWorld.id] = "true";
        cloud.values["train_unlocked_steam"] = "true";
        // The device list names "other", whose 40 coins are added to the local 30 to give the
        // expected 70.
        cloud.values["devices"] = "-other";
        cloud.values["coins_other"] = "40";
        // Stores the HeldCloud in the "cloud" member of the object held in data's "cloud" member;
        // the following frame runs the sync.
        Game.set(Game.get(data, "cloud"), "cloud", cloud);
        Game.frames(1);

        Assert.Equal(Rating.twoStars, data.getRating(first));
        Assert.Equal(Rating.threeStars, data.getRating(second));
        Assert.Equal(Rating.twoStars, data.ratingForWorld(WorldId.winterWorld));
        Assert.True(data.worldIsUnlocked(WorldId.tropicalWorld));
        Assert.True(data.isTrainUnlocked("steam"));
        Assert.Equal(70, data.loadCoins());

        // Values that are better locally or missing from the cloud are written back to the cloud.
        Assert.Equal("" + (int)Rating.twoStars, cloud.values["level_rating_" + first]);
        Assert.Equal("" + (int)Rating.oneStar, cloud.values["world_rating_" + WorldId.grasslandsWorld.id]);
        Assert.Equal("true", cloud.values["world_unlocked_" + WorldId.winterWorld.id]);
        Assert.Equal("true", cloud.values["train_unlocked_hst"]);
        // Single requires exactly one other "coins_" key, the local device's own, and it holds the
        // local 30 rather than the merged 70.
        Assert.Equal("30", cloud.values.Single(v => v.Key.StartsWith("coins_") && v.Key != "coins_other").Value);
    }
}
