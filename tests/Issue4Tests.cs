/*
 * Xunit tests that drive the level-select scene through the Game helper: they seed save data with
 * Data.data(), load the screen, advance frames or poll with Game.until, and check UI text,
 * visibility, materials, achievements and the active scene. Several tests reload with Game.restart
 * and read the result back to show that a change was written to the save. The constructor clears
 * shared state, and static helpers such as visit, enter, backFromWinning and select wrap setup and
 * input steps that tests repeat.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelSelectTests
{
    /// <summary>
    /// Xunit makes a new instance for every test, so this runs before each one; it also clears the
    /// two static Preferences values that tests assert on, so a value left by an earlier test
    /// cannot satisfy a later check.
    /// </summary>
    public LevelSelectTests()
    {
        Game.reset();
        Preferences.didUnlockMoon = false;
        Preferences.unlockTrain = null;
    }

    static string text(Component holder, string path) { return Game.find<Text>(holder, path).text; }
    static bool shown(Component holder, string path) { return Game.find<Transform>(holder, path).gameObject.activeSelf; }
    /// <summary>
    /// A world counts as grey while its "hideWhenColorful" child is active; activeSelf ignores
    /// whether any parent is active.
    /// </summary>
    static bool grey(WorldId id) { return shown(Game.world(id), "hideWhenColorful"); }
    static bool achieved(string achievement) { return Data.data().steam.client.Achievements.IsUnlocked(achievement); }

    [Fact]
    public void theMapDropsInTheWorldsShowsTheirStateAndFirstFocusesTheTutorial()
    {
        var data = Data.data();
        data.setWorldUnlocked(WorldId.grasslandsWorld);
        data.setRatingForWorld(WorldId.grasslandsWorld, Rating.twoStars);
        data.changeCoins(250);
        var controller = Game.levelSelect();
        Game.frames(1);

        var tutorial = Game.world(WorldId.tutorialWorld);
        // Read after one frame, this is the start height of the drop-in animation on a first
        // visit; a world returned to after a win starts at -25 instead (see the third test).
        Assert.Equal(140, Game.find<DropIn3D>(tutorial, "dropAnimation").transform.position.y, 3);
        Assert.True(grey(WorldId.winterWorld));
        Assert.False(grey(WorldId.grasslandsWorld));
        var trophy = Game.find<MeshRenderer>(Game.world(WorldId.grasslandsWorld).trophy, "trophy");
        Assert.True(trophy.gameObject.activeSelf);
        Assert.Equal("silverMaterial", trophy.sharedMaterial.name);
        Assert.False(Game.find<MeshRenderer>(tutorial.trophy, "trophy").gameObject.activeSelf);
        Assert.True(shown(tutorial, "Chest/closedChest"));
        Assert.False(tutorial.GetComponentInChildren<LevelSelectChest>().GetComponent<BoxCollider>().enabled);
        Assert.Equal("250", text(controller, "coins"));
        Assert.Equal("Locked", text(controller, "buildButton/label"));
        Assert.False(Game.find<Button>(controller, "buildButton/button").enabled);
        // The back button starts hidden on a first visit and only appears after the intro below
        // has focused the tutorial world.
        Assert.False(shown(controller, "ui/backButton"));

        var panel = Object.FindObjectOfType<LevelsPanel2>();
        // One level button means the tutorial world's panel has opened, which is the point where
        // the camera follow and the back button are checked.
        Game.until(() => panel.levelButtons().Length == 1);
        Assert.Same(tutorial.gameObject, Camera.main.GetComponent<CameraHandler>().following);
        Assert.True(shown(controller, "ui/backButton"));
        // Game.restart hands back reloaded save data, so justStarted being false proves the
        // first-visit flag was written out, not just changed in memory.
        Assert.False(Game.restart().getSaveFile().justStarted);
    }

    static LevelSelectController visit()
    {
        // Both flags are set so that the screen opens without the first-visit path covered by the
        // test above.
        Preferences.justStarted = false;
        Preferences.levelSelectFingerShown = true;
        return Game.levelSelect();
    }

    static LevelButton[] levelButtons() { return Object.FindObjectOfType<LevelsPanel2>().levelButtons(); }
    static string hat(LevelButton button) { return Game.find<Image>(button, "Hat").sprite.name; }
    /// <summary>
    /// Cast&lt;Transform&gt; walks only the panel's direct children, and inactive pooled dots are
    /// skipped.
    /// </summary>
    static int dots() { return Object.FindObjectOfType<LevelsPanel2>().transform.Cast<Transform>().Count(t => t.name == "Path dot (Clone)" && t.gameObject.activeSelf); }

    static void enter(LevelButton button)
    {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(button.gameObject);
        // The selection is given a frame to take effect before the enter button is pressed.
        Game.frames(1);
        Game.press(button.GetComponentInChildren<LevelEnterButton>());
    }

    [Fact]
    public void clickingAWorldShowsItsLevelsAndEnteringAnAvailableOneLoadsIt()
    {
        Data.data().setRating(new LevelId(WorldId.tutorialWorld, 1), Rating.oneStar);
        Data.data().setWorldUnlocked(WorldId.grasslandsWorld);
        visit();
        Game.tap(Game.world(WorldId.grasslandsWorld));
        // Waiting for the first button to be selected as well as for two buttons to exist keeps
        // the text checks off a half-built panel.
        Game.until(() => levelButtons().Length == 2 && levelButtons()[0].isSelected());

        var buttons = levelButtons();
        Assert.Equal("world 2-1 title", Game.find<Text>(buttons[0], "levelName").text);
        Assert.Equal("10", Game.find<Text>(buttons[0], "passengerLabel").text);
        Assert.Equal("90", Game.find<Text>(buttons[0], "timeLabel").text);
        Assert.Equal("hatAvailable", hat(buttons[0]));
        Assert.Equal("Locked", Game.find<Text>(buttons[1], "levelName").text);
        Assert.Equal("hatUnavailable", hat(buttons[1]));
        Assert.Equal(2, dots());

        // A locked level stays put whether it is entered or submitted directly; three seconds
        // later the scene is unchanged.
        enter(buttons[1]);
        buttons[1].OnSubmit(null);
        Game.seconds(3);
        Assert.Equal("Level select", SceneManager.GetActiveScene().name);
        enter(buttons[0]);
        // 300 frames at 1/240 s is 1.25 s of game time, and the scene still hasn't changed, so
        // entering an open level loads it only after a delay.
        Game.frames(300, 1 / 240f);
        Assert.Equal("Level select", SceneManager.GetActiveScene().name);
        Game.until(() => SceneManager.GetActiveScene().name != "Level select");
        Assert.Equal("world 2-1", SceneManager.GetActiveScene().name);
    }

    static LevelSelectController backFromWinning(int level, Rating rating)
    {
        var id = new LevelId(WorldId.grasslandsWorld, level);
        Data.data().setRating(id, rating);
        // previousRating notCompleted marks this as a first completion, which is the case that
        // unlocks the next level and may end the world.
        Data.data().justCompletedLevel = new SaveFile.JustCompletedLevel { levelId = id, previousRating = Rating.notCompleted };
        return visit();
    }

    [Fact]
    public void backFromAWonLevelTheHatStepsUpTheNextLevelUnlocksAndAGiftIsOffered()
    {
        var data = Data.data();
        data.setRating(new LevelId(WorldId.tutorialWorld, 1), Rating.oneStar);
        data.setRatingForWorld(WorldId.tutorialWorld, Rating.oneStar);
        data.setWorldUnlocked(WorldId.grasslandsWorld);
        backFromWinning(1, Rating.twoStars);
        Game.frames(1);
        Assert.Equal(-25, Game.find<DropIn3D>(Game.world(WorldId.grasslandsWorld), "dropAnimation").transform.position.y, 3);
        // Loading the screen consumes the just-completed record, so it cannot replay on a later
        // visit.
        Assert.Null(data.justCompletedLevel);
        var buttons = levelButtons();
        Assert.Equal(2, dots());
        // Level 2 is still unavailable right after the return; it becomes selectable only once the
        // animation below has run.
        Assert.False(buttons[1].isAvailable());

        var hats = new System.Collections.Generic.List<string>();
        // Each distinct hat sprite is recorded in order until level 2 is selected, so the expected
        // list shows the hat stepping through hat1 before reaching hat2 for a two-star rating
        // rather than jumping straight there.
        Game.until(() =>
        {
            if (hats.LastOrDefault() != hat(buttons[0])) hats.Add(hat(buttons[0]));
            return buttons[1].isSelected();
        });
        Assert.Equal(new[] { "hatAvailable", "hat1", "hat2" }, hats);
        Assert.Equal(40, Game.find<ParticleSystem>(Game.world(WorldId.grasslandsWorld), "Level/stars").emitted);
        // The path grows from 2 to 4 active dots once level 2-2 opens.
        Assert.Equal(4, dots());
        Assert.Equal("world 2-2 title", Game.find<Text>(buttons[1], "levelName").text);

        // Winning level 2 completes the world; with no train unlocked yet, a free gift is offered
        // and unlockTrain is set to "steam".
        var controller = backFromWinning(2, Rating.oneStar);
        Game.until(() => shown(controller, "ui/freeGiftScreen"));
        Assert.Equal("steam", Preferences.unlockTrain);
        controller.acceptFreeGift();
        Game.frames(1);
        Assert.Equal("Gift", SceneManager.GetActiveScene().name);
        // With levels rated two and one star, the saved world rating after the gift is one star.
        Assert.Equal(Rating.oneStar, Game.restart().ratingForWorld(WorldId.grasslandsWorld));
    }

    [Fact]
    public void aCompletedWorldWithoutAGiftShowsItsTrophyAndTheWorldCompleteScreen()
    {
        var data = Data.data();
        data.setRatingForWorld(WorldId.tutorialWorld, Rating.oneStar);
        data.setWorldUnlocked(WorldId.grasslandsWorld);
        // The steam train is already unlocked, so finishing the world leads to the world-complete
        // screen instead of the gift.
        data.setTrainUnlocked("steam");
        data.setRating(new LevelId(WorldId.grasslandsWorld, 1), Rating.threeStars);
        var controller = backFromWinning(2, Rating.twoStars);
        var screen = Game.find<Transform>(controller, "ui/worldCompleteScreen");
        var input = Camera.main.GetComponent<InputHandler>();
        var events = Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
        // The flag catches any frame where world input is off but the EventSystem still takes UI
        // clicks; it must stay false until the screen shows.
        bool clickableWhileBlocked = false;
        Game.until(() =>
        {
            clickableWhileBlocked |= !input.interactionEnabled && events.enabled;
            return screen.gameObject.activeSelf;
        });
        Assert.False(clickableWhileBlocked);

        var trophy = Game.find<MeshRenderer>(Game.world(WorldId.grasslandsWorld).trophy, "trophy");
        Assert.True(trophy.gameObject.activeSelf);
        Assert.Equal("silverMaterial", trophy.sharedMaterial.name);
        // Levels at three and two stars give a silver trophy and a "2 stars" subtitle.
        Assert.StartsWith("Silver", text(screen, "title"));
        Assert.Equal("Region completed with 2 stars!", text(screen, "subtitle"));
        Assert.Empty(levelButtons());
        // On this path the world rating in memory is still notCompleted after the screen appears,
        // unlike the gift path, which reads the rating after a restart.
        Assert.Equal(Rating.notCompleted, data.ratingForWorld(WorldId.grasslandsWorld));
    }

    static RegionUnlockButton select(WorldId id)
    {
        Game.tap(Game.world(id));
        // FindObjectOfType returns only active objects, so this finds the button that the tap has
        // just shown.
        return Object.FindObjectOfType<RegionUnlockButton>();
    }

    [Fact]
    public void clickingALockedWorldOffersItsPriceAndBuyingItUnlocksIt()
    {
        var data = Data.data();
        data.setWorldUnlocked(WorldId.grasslandsWorld);
        data.changeCoins(350);
        var controller = visit();
        var region = select(WorldId.winterWorld);
        Assert.Same(Game.world(WorldId.winterWorld).gameObject, region.GetComponent<FloatingUI>().attachedTo);
        Assert.Equal("Unlock", text(region, "title"));
        // 350 coins against a price of 300 leaves the 50 checked after buying.
        Assert.Equal("300", text(region, "amount"));
        Assert.True(shown(controller, "ui/backButton"));

        Game.press(region);
        Game.seconds(1.5f);
        Assert.False(region.gameObject.activeSelf);
        Assert.False(grey(WorldId.winterWorld));
        Assert.Equal("50", text(controller, "coins"));
        Assert.True(achieved("unlock_world_4"));
        // A range is used because the number of fireworks alive after 1.5 s depends on timing.
        Assert.InRange(Game.world(WorldId.winterWorld).transform.Cast<Transform>().Count(t => t.name == "Firework (Clone)"), 4, 5);
        var read = Game.restart();
        Assert.True(read.worldIsUnlocked(WorldId.winterWorld));
        Assert.Equal(50, read.loadCoins());
    }

    [Fact]
    public void aWorldNotYetAvailableOrTooDearCannotBeBought()
    {
        // Fifty coins with no world unlocked shows all three refusal messages: winter needs a
        // nearby region, rocket needs trophies, and grasslands costs more than the balance.
        Data.data().changeCoins(50);
        visit();
        var region = select(WorldId.winterWorld);
        Assert.Equal("Unavailable", text(region, "title"));
        Assert.Equal("Complete a nearby region to unlock", text(region, "subtitle"));
        Game.press(region);
        region = select(WorldId.rocketWorld);
        Assert.Equal("Win more trophies to unlock", text(region, "subtitle"));
        Game.press(region);
        region = select(WorldId.grasslandsWorld);
        Assert.Equal("Locked", text(region, "title"));
        Assert.Equal("Collect more coins to unlock", text(region, "subtitle"));
        Game.press(region);
        Game.frames(2);
        // Pressing each refused button leaves both the unlocked list and the coin balance
        // unchanged.
        Assert.Empty(Data.data().getSaveFile().worldsUnlocked);
        Assert.Equal(50, Data.data().loadCoins());
        Assert.True(grey(WorldId.grasslandsWorld));
    }

    [Fact]
    public void theRocketWorldUnlocksWithTheTrophiesAndItsTrophyLiftsTheRocketOffToTheMoon()
    {
        var data = Data.data();
        var rocketLevel = new LevelId(WorldId.rocketWorld, 1);
        var worlds = data.worldController;
        // Arrays can't grow, so Concat/ToArray adds a one-level rocket world with no dependencies
        // or next levels, giving the test a level to complete.
        worlds.levels = worlds.levels.Concat(new[] { new Level { levelId = rocketLevel, worldId = WorldId.rocketWorld, dependencies = new LevelId[0], nextLevelRaw = new LevelId[0] } }).ToArray();
        worlds.worlds = worlds.worlds.Concat(new[] { WorldId.rocketWorld }).ToArray();
        // One-star ratings on these five worlds are enough trophies for the rocket world to unlock
        // by itself once the screen runs (polled below).
        foreach (var world in new[] { WorldId.rainbowRailWorld, WorldId.harvestHaulWorld, WorldId.trunkTroubleWorld, WorldId.metroBossWorld, WorldId.siloSafariWorld })
            data.setRatingForWorld(world, Rating.oneStar);
        Game.levelSelect();
        Game.frames(1);
        Assert.True(grey(WorldId.rocketWorld));
        Game.until(() => data.worldIsUnlocked(WorldId.rocketWorld));
        Assert.All(Object.FindObjectOfType<LevelSelectTrophies>().GetComponentsInChildren<FastSpin>(), spin => Assert.True(spin.transform.GetChild(0).gameObject.activeSelf));
        Assert.True(achieved("unlock_world_16"));
        Assert.False(grey(WorldId.rocketWorld));

        data.setRating(rocketLevel, Rating.oneStar);
        // Completing the only rocket level as a first win ends that world and sets the moon flag.
        data.justCompletedLevel = new SaveFile.JustCompletedLevel { levelId = rocketLevel, previousRating = Rating.notCompleted };
        var controller = Game.levelSelect();
        Game.until(() => Preferences.didUnlockMoon);
        Assert.True(shown(controller, "ui/worldCompleteScreen"));
        controller.acceptFreeGift();
        Game.frames(1);
        Assert.Equal("Gift", SceneManager.GetActiveScene().name);

        controller = Game.levelSelect();
        var moon = Game.world(WorldId.moonWorld);
        var rocket = Game.find<RocketLiftoff>(Game.world(WorldId.rocketWorld), "Rocket");
        // Six seconds in, the rocket is partway up (local y between 50 and 100) and the moon is
        // still hidden.
        Game.seconds(6);
        Assert.False(moon.gameObject.activeSelf);
        Assert.InRange(rocket.transform.localPosition.y, 50, 100);
        Game.until(() => !rocket.gameObject.activeSelf);
        // The moon shows up the frame after the rocket disappears, and the camera focus then moves
        // to it; the moon flag ends cleared.
        Game.frames(1);
        Assert.True(moon.gameObject.activeSelf);
        // Game.get reads the controller's worldInFocus member by name.
        Game.until(() => Game.get(controller, "worldInFocus") == moon);
        Assert.True(achieved("unlock_world_15"));
        Assert.False(Preferences.didUnlockMoon);
    }

    [Fact]
    public void openingAnAvailableChestUnlocksItsPiecesAndTheBuildButton()
    {
        // With tutorial level 1 rated, the chest can be tapped; in the first test, where the
        // tutorial had no rating, its collider was disabled.
        Data.data().setRating(new LevelId(WorldId.tutorialWorld, 1), Rating.oneStar);
        var controller = visit();
        var chest = Game.world(WorldId.tutorialWorld).GetComponentInChildren<LevelSelectChest>();
        Game.tap(chest);
        Game.seconds(4);
        Assert.True(shown(chest, "openChest"));
        var screen = Game.find<Transform>(controller, "newPiecesUnlockedScreen");
        Assert.True(screen.gameObject.activeSelf);
        Assert.Equal("Level editor unlocked!", text(screen, "titleLabel"));
        Assert.Equal("12 new pieces added", text(screen, "subtitleLabel"));
        Assert.True(achieved("unlock_level_editor"));
        Assert.True(achieved("unlock_chest_world_3"));

        controller.returnFromChestUnlock();
        Game.frames(1);
        Assert.False(screen.gameObject.activeSelf);
        // Closing the pieces screen also stops the camera from following the chest's world.
        Assert.Null(Camera.main.GetComponent<CameraHandler>().following);
        Assert.Equal("Level editor", text(controller, "buildButton/label"));
        Game.press(controller, "buildButton");
        Game.frames(1);
        Assert.Equal("Editor", SceneManager.GetActiveScene().name);
        // The unlocked piece bundle is checked after a restart to show it was saved.
        Assert.Equal(new[] { "tutorial" }, Game.restart().getSaveFile().pieceBundlesUnlocked);
    }

    [Fact]
    public void trophiesShowTheMaterialOfTheirWorldsRating()
    {
        var data = Data.data();
        data.setRatingForWorld(WorldId.metroBossWorld, Rating.twoStars);
        // Grasslands levels at three and one star make checkForTrophy report one star for that
        // world.
        data.setRating(new LevelId(WorldId.grasslandsWorld, 1), Rating.threeStars);
        data.setRating(new LevelId(WorldId.grasslandsWorld, 2), Rating.oneStar);
        Game.levelSelect();
        Assert.Equal(Rating.oneStar, data.worldController.checkForTrophy()?.rating);
        var holder = new GameObject("Trophies");
        // Unity holds back Awake on components added to an inactive object, so the trophy scripts
        // are wired by name before the holder is activated.
        holder.SetActive(false);
        var worldTrophy = Game.set(Game.add<WorldTrophy>(holder.transform, "World trophy", typeof(MeshRenderer)), "world", WorldId.grasslandsWorld);
        var controller = Game.set(Game.add<TrophiesController>(holder.transform, "Trophies"), "worldController", data.worldController);
        // TrophyAndWorldId is a private nested type, so reflection builds an array of exactly that
        // element type, which the private trophies field can take.
        var entry = typeof(TrophiesController).GetNestedType("TrophyAndWorldId", System.Reflection.BindingFlags.NonPublic);
        var entries = System.Array.CreateInstance(entry, 2);
        var renderers = new[] { WorldId.grasslandsWorld, WorldId.tutorialWorld }.Select((id, i) =>
        {
            var renderer = Game.add<MeshRenderer>(holder.transform, "Trophy " + id.id);
            // Each placeholder material is named "trophy" so that a renamed material shows the
            // controller replaced it.
            renderer.sharedMaterial = new Material((Shader)null) { name = "trophy" };
            entries.SetValue(Game.set(Game.set(System.Activator.CreateInstance(entry), "trophy", renderer), "worldId", id), i);
            return renderer;
        }).ToArray();
        Game.set(controller, "trophies", entries);
        Game.wire(worldTrophy);
        Game.wire(controller);
        holder.SetActive(true);
        Game.frames(1);

        var rocketTrophies = Object.FindObjectOfType<LevelSelectTrophies>();
        Assert.Equal("silverMaterial", Game.find<MeshRenderer>(rocketTrophies, "skyscraberTrophy").sharedMaterial.name);
        Assert.Equal("notCompletedMaterial", Game.find<MeshRenderer>(rocketTrophies, "treeTrophy").sharedMaterial.name);
        // Both grasslands renderers get the bronze material for its one-star rating, while the
        // unrated tutorial's trophy is hidden.
        Assert.Equal("bronze", worldTrophy.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal("bronze", renderers[0].sharedMaterial.name);
        Assert.False(renderers[1].gameObject.activeSelf);
    }
}
