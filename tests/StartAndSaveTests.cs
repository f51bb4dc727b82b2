/*
 * Tests for the game's start-up scene and its save data, driven through the Game test helper.
 * xUnit builds a new instance for each test, so the constructor's Game.reset() runs before every
 * test. Progress is written through the shared Data.data() instance. Game.restart() then returns a
 * newly read instance, so the asserts check what survived the save. Steam effects are checked on
 * the Facepunch client's achievements and stats.
 */
using System.IO;
using Facepunch.Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartAndSaveTests
{
    public StartAndSaveTests() { Game.reset(); }

    /// <summary>
    /// Loads the Wait scene, builds it through Host, then waits until another scene is active and
    /// returns that scene's name.
    /// </summary>
    string runWaitScene()
    {
        Game.load("Wait");
        Host.buildWaitScene();
        Game.until(() => SceneManager.GetActiveScene().name != "Wait");
        return SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void theFirstStartPlaysTheIntroAndLaterOnesGoToLevelSelect()
    {
        Assert.Equal("Intro", runWaitScene());
        // The intro flag is checked on the instance returned by the restart, so it must come from
        // the save, not from memory.
        Assert.True(Game.restart().didPlayIntro);
        Assert.Equal("Level select", runWaitScene());
    }

    [Fact]
    public void theStartAppliesTheSavedGraphicsSettings()
    {
        var save = Data.data().getSaveFile();
        save.graphics.vsync = GraphicsSettings.VSyncSetting.none;
        save.graphics.shadows = GraphicsSettings.ShadowSetting.off;
        save.graphics.antialias = GraphicsSettings.AntialiasSetting.high;
        save.graphics.colorblind = true;
        // The settings are saved and the game restarted before the scene runs, so the start
        // applies them from the save file. The save maps vsync none to a vSyncCount of 0 and
        // shadows off to ShadowQuality.Disable.
        Data.data().saveData();
        Game.restart();
        runWaitScene();
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
    }

    [Fact]
    public void progressIsSavedToSteamAndReadBackByANewData()
    {
        var data = Data.data();
        var level = new LevelId(WorldId.grasslandsWorld, 2);
        data.setRating(level, Rating.twoStars);
        data.setRatingForWorld(WorldId.grasslandsWorld, Rating.oneStar);
        data.setWorldUnlocked(WorldId.winterWorld);
        Data.data().trainsController.trainById("steam").setUnlocked();
        // The net coin count is 50 - 20 = 30, which the read-back checks.
        data.changeCoins(50);
        data.changeCoins(-20);
        data.addFatalities(7);
        data.setLanguage(SystemLanguage.German);
        data.justCompletedLevel = new SaveFile.JustCompletedLevel { levelId = level, previousRating = Rating.oneStar };

        var read = Game.restart();
        // Because this is a different object, every value below was read back from storage.
        Assert.NotSame(data, read);
        Assert.Equal(Rating.twoStars, read.getRating(level));
        // Level 1 was never rated, so it keeps the default notCompleted.
        Assert.Equal(Rating.notCompleted, read.getRating(new LevelId(WorldId.grasslandsWorld, 1)));
        Assert.Equal(Rating.oneStar, read.ratingForWorld(WorldId.grasslandsWorld));
        Assert.True(read.worldIsUnlocked(WorldId.winterWorld));
        Assert.False(read.worldIsUnlocked(WorldId.tropicalWorld));
        Assert.True(read.isTrainUnlocked("steam"));
        Assert.Equal(30, read.loadCoins());
        Assert.Equal(7, read.totalFatalities());
        Assert.Equal(SystemLanguage.German, read.currentLanguage());
        Assert.Equal(level, read.justCompletedLevel.Value.levelId);
    }

    [Fact]
    public void coinsAreNeverShownBelowZeroButTheDebtIsKept()
    {
        // The balance becomes -40 but reads as 0. Adding 50 then gives 10, not 50, so the debt was
        // kept.
        Data.data().changeCoins(-40);
        Assert.Equal(0, Data.data().loadCoins());
        Data.data().changeCoins(50);
        Assert.Equal(10, Data.data().loadCoins());
    }

    [Fact]
    public void anUnreadableSaveStartsANewOneAndResetStartsOver()
    {
        Data.data().changeCoins(100);
        // Three bytes overwrite the save file. The restart then falls back to defaults: 0 coins
        // and English.
        File.WriteAllBytes(Path.Combine(RemoteStorage.Folder, "conduct2.sav"), new byte[] { 1, 2, 3 });
        var read = Game.restart();
        Assert.Equal(0, read.loadCoins());
        Assert.Equal(SystemLanguage.English, read.currentLanguage());

        read.changeCoins(100);
        read.resetEverything();
        Assert.Equal(0, Game.restart().loadCoins());
    }

    [Fact]
    public void subWorldsShareTheRatingOfTheirParent()
    {
        WorldId sub = WorldId.medievalForestWorld;
        // parentWorldId returns a nullable, and this sub world has a parent.
        WorldId parent = WorldId.parentWorldId(sub).Value;
        Data.data().setRatingForWorld(sub, Rating.threeStars);
        Assert.Equal(Rating.threeStars, Game.restart().ratingForWorld(parent));
        Assert.Equal(Rating.threeStars, Data.data().ratingForWorld(sub));
    }

    [Fact]
    public void steamGetsTheAchievementsAndStatsThatDataSets()
    {
        var data = Data.data();
        data.setRatingForWorld(WorldId.grasslandsWorld, Rating.twoStars);
        data.setWorldUnlocked(WorldId.winterWorld);
        data.addFatalities(60);
        data.levelCompleted(new LevelId(WorldId.winterWorld, 1));
        // The restart splits the work in two. The fatality stat reaches 60 + 60 = 120 and the
        // completed-level stat reaches 2, so both add up across restarts. 120 unlocks
        // fatalities_100 but not fatalities_1000.
        data = Game.restart();
        var client = data.steam.client;
        data.addFatalities(60);
        data.levelCompleted(new LevelId(WorldId.winterWorld, 2));

        Assert.True(client.Achievements.IsUnlocked("complete_world_2"));
        Assert.True(client.Achievements.IsUnlocked("world_2_star_1"));
        Assert.True(client.Achievements.IsUnlocked("world_2_star_2"));
        Assert.False(client.Achievements.IsUnlocked("world_2_star_3"));
        Assert.True(client.Achievements.IsUnlocked("unlock_world_4"));
        Assert.Equal(120, client.Stats.GetInt("stat_passenger_fatalities"));
        Assert.True(client.Achievements.IsUnlocked("fatalities_100"));
        Assert.False(client.Achievements.IsUnlocked("fatalities_1000"));
        Assert.Equal(2, client.Stats.GetInt("stat_levels_completed"));
        Assert.True(client.Achievements.IsUnlocked("win_first_level"));
    }
}
