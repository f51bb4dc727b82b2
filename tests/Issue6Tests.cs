/*
 * Covers the train depot, the gift scene and the player's train skin: each test builds a scene
 * through the Game helpers, lets time pass with frames, seconds or until, and checks which trains
 * are shown, selected and unlocked. It also checks the saved skin, coins, achievements and the
 * scene that follows. The saved skin works as an index both into the depot tracks and into a
 * train's skin children, so depot selection, the gift and the skin dialog all write it and trains
 * read it back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DepotAndGiftTests
{
    public DepotAndGiftTests() { Game.reset(); }

    /// <summary>
    /// Reads whether an achievement is unlocked from the achievements client held by Data.
    /// </summary>
    static bool achieved(string name) { return Data.data().steam.client.Achievements.IsUnlocked(name); }

    /// <summary>
    /// True when the given skin child is active and child 1 - skin is not, so it only fits skins 0
    /// and 1.
    /// </summary>
    static bool shows(Transform skins, int skin)
    {
        return skins.GetChild(skin).gameObject.activeSelf && !skins.GetChild(1 - skin).gameObject.activeSelf;
    }

    [Fact]
    public void theDepotShowsUnlockedTrainsSelectsTheSavedOneAndDrivesItOut()
    {
        // Three trains: hst unlocked, steam unlocked here and the evil one locked; the saved skin
        // 1 points at the steam track.
        Game.addEvilTrain();
        Data.data().trainsController.trainById("steam").setUnlocked();
        Preferences.skin = 1;
        var depot = Game.depot("hst", "steam", "evil");
        var tracks = Game.get<DepotTrack[]>(depot, "tracks");
        var info = Game.get<DepotTrainInfo>(depot, "trainInfo");
        Game.frames(1);
        Assert.True(tracks[1].train.gameObject.activeSelf);
        Assert.False(tracks[2].train.gameObject.activeSelf);
        // A locked train's track hides the train, shows its closed door and can't be selected.
        Assert.True(tracks[2].transform.Find("Closed door").gameObject.activeSelf);
        Assert.False(tracks[2].GetComponent<Selectable>().enabled);
        Assert.True(achieved("unlock_train_hst") && achieved("unlock_train_steam"));
        Assert.False(achieved("unlock_train_evil") || achieved("unlock_all_trains"));

        // The info panel is still hidden at 1.8 seconds; by 2.1 seconds the saved train is
        // selected and its title shown.
        Game.seconds(1.8f);
        Assert.False(info.gameObject.activeSelf);
        Game.seconds(0.3f);
        Assert.True(tracks[1].train.selected);
        Assert.Equal("Steam", Game.get<Text>(info, "title").text);

        // A tap and an EventSystem selection both select the track's train and save its index as
        // the skin.
        Game.tap(tracks[0].train.transform);
        Assert.True(tracks[0].train.selected);
        Assert.False(tracks[1].train.selected);
        Assert.Equal(0, Preferences.skin);
        Assert.Equal("High speed", Game.get<Text>(info, "title").text);
        Assert.Equal("Country: United Kingdom", Game.get<Text>(info, "country").text);
        Assert.Equal("Year: 1976", Game.get<Text>(info, "year").text);

        EventSystem.current.SetSelectedGameObject(tracks[1].gameObject);
        Assert.True(tracks[1].train.selected);
        Assert.Equal(1, Preferences.skin);

        // done drives the selected train out: after 0.6 seconds it stands at 8 on local z and the
        // fade is opaque, then level select loads.
        depot.done();
        Game.seconds(0.6f);
        Assert.Equal(8, tracks[1].train.transform.localPosition.z, 3);
        Assert.Equal(1, Game.get<Fade>(depot, "fadeout").GetComponent<CanvasGroup>().alpha);
        Game.until(() => SceneManager.GetActiveScene().name == "Level select", 60);
    }

    [Fact]
    public void aSavedSkinPastTheLastTrackSelectsTheLastTrainAndOnlyATapReplaysItsHorn()
    {
        Data.data().trainsController.trainById("steam").setUnlocked();
        // With only two tracks, skin 2 falls back to the last one.
        Preferences.skin = 2;
        var tracks = Game.get<DepotTrack[]>(Game.depot("hst", "steam"), "tracks");
        Game.seconds(2.1f);
        Assert.True(achieved("unlock_all_trains"));
        Assert.True(tracks[1].train.selected);
        // The horn plays when the saved train is selected on arrival.
        Assert.True(tracks[1].train.horn.isPlaying);

        // Once it has stopped, selecting the track again through the EventSystem stays quiet,
        // while a tap plays the horn again.
        Game.seconds(1.1f);
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(tracks[1].gameObject);
        Assert.False(tracks[1].train.horn.isPlaying);
        Game.tap(tracks[1].train.transform);
        Assert.True(tracks[1].train.horn.isPlaying);
    }

    [Fact]
    public void theGiftUnlocksTheRequestedTrainShowsItAndGoesToTheDepot()
    {
        // The request is taken up in the first frame: it is cleared, steam is unlocked and the
        // skin is set to 1.
        Preferences.unlockTrain = "steam";
        var gift = Game.gift();
        Game.frames(1);
        Assert.Null(Preferences.unlockTrain);
        Assert.Equal(1, Preferences.skin);
        var button = Game.get<Pop>(gift, "openButton").gameObject;
        Assert.False(button.activeSelf);
        // The open button appears only after about two seconds.
        Game.seconds(2.1f);
        Assert.True(button.activeSelf);

        // Opening plays the open animation, hides the box and shows steam's name with every wagon
        // in skin 1; three seconds later the train's ConstantForce is on, and the depot scene
        // follows.
        gift.openGift();
        Game.seconds(1.1f);
        var box = Game.get<Animator>(gift, "gift");
        Assert.Equal("Gift open", box.statePlayed);
        Assert.False(box.gameObject.activeSelf);
        Assert.Equal("Steam", Game.get<Text>(gift, "trainName").text);
        foreach (var wagon in Game.get<TrainSkin[]>(gift, "wagons")) Assert.True(shows(wagon.transform, 1));
        Assert.True(achieved("unlock_train_steam"));
        Game.seconds(3);
        Assert.True(Game.get<GameObject>(gift, "train").GetComponent<ConstantForce>().enabled);
        Game.until(() => SceneManager.GetActiveScene().name == "New depot");
        // The unlock survives a restart and gives no coins.
        Assert.True(Game.restart().isTrainUnlocked("steam"));
        Assert.Equal(0, Data.data().loadCoins());
    }

    [Fact]
    public void withEveryTrainUnlockedTheGiftCountsAThousandCoinsAndGoesToLevelSelect()
    {
        // With steam already unlocked there is no locked train left, so the gift pays 1000 coins
        // in the first frame and keeps skin 0.
        Data.data().trainsController.trainById("steam").setUnlocked();
        Preferences.unlockTrain = "steam";
        var gift = Game.gift();
        Game.frames(1);
        Assert.Equal(1000, Data.data().loadCoins());
        Assert.Equal(0, Preferences.skin);

        gift.openGift();
        Game.seconds(1.1f);
        // The coins wagon is shown instead of the train; the label counts up, not yet at 1000
        // after one second but at 1000 with font size 34 after 2.1.
        Assert.True(Game.get<GameObject>(gift, "coins").activeSelf);
        Assert.False(Game.get<GameObject>(gift, "train").activeSelf);
        var count = Game.get<GameObject>(gift, "countLabel").GetComponent<Text>();
        Game.seconds(1);
        Assert.NotEqual(1000.ToString("N0"), count.text);
        Game.seconds(1.1f);
        Assert.Equal(1000.ToString("N0"), count.text);
        Assert.Equal(34, count.fontSize);
        Assert.Equal(1000.ToString("N0"), Game.get<NumberLabel>(gift, "coinsLabel").GetComponent<Text>().text);
        Game.seconds(3);
        // Later the coins wagon's rigidbody has only its rotation frozen, and level select
        // follows.
        Assert.Equal(RigidbodyConstraints.FreezeRotation, Game.get<GameObject>(gift, "coinsWagon").GetComponent<Rigidbody>().constraints);
        Game.until(() => SceneManager.GetActiveScene().name == "Level select");
    }

    /// <summary>
    /// Builds a bare wagon of type T: a Meshes child holding the skins, its first child as the
    /// mesh, and empty materials, seats, brake lights and brake particles.
    /// </summary>
    static T wagon<T>(string name) where T : Wagon
    {
        var wagon = Game.part<T>(name);
        wagon.meshes = new GameObject("Meshes");
        wagon.meshes.transform.SetParent(wagon.transform, false);
        Game.skins(wagon.meshes.transform);
        wagon.mesh = wagon.meshes.transform.GetChild(0).gameObject;
        wagon.materials = new Material[0];
        wagon.seats = new List<GameObject>();
        wagon.brakeLights = new GameObject[0];
        wagon.brakeParticles = new ParticleSystem[0];
        return wagon;
    }

    [Fact]
    public void theSkinChosenInTheDialogIsSavedAndShownByTrainsThatUseIt()
    {
        var dialog = Game.part<ActiveTrainDialog>("Active train dialog");
        dialog.gameObject.AddComponent<Fade>();
        // Choosing a skin also fades the dialog out within 0.6 seconds.
        dialog.selectSkin(1);
        Game.seconds(0.6f);
        Assert.Equal(0, dialog.GetComponent<CanvasGroup>().alpha);

        Game.restart();
        var train = wagon<Train>("Train");
        // The wagon ignores the player skin and keeps skin 0, while the train shows the saved skin
        // 1.
        train.wagon = Game.set(wagon<Wagon>("Wagon"), "usePlayerSkin", false);
        var rail = new GameObject("Rail");
        // The rail stays inactive while its three points go in at z 5, 10 and 15, then wakes with
        // all of them; the train connects at the third.
        rail.SetActive(false);
        for (int i = 1; i <= 3; i++) Game.part<TrackPoint>("Point 0" + i, true, rail.transform).transform.position = new Vector3(0, 0, i * 5);
        rail.SetActive(true);
        train.connectToRail(rail.transform.GetChild(2).GetComponent<TrackPoint>());
        Assert.True(shows(train.meshes.transform, 1));
        Assert.True(shows(train.wagon.meshes.transform, 0));
    }

    [Fact]
    public void aRequestedLockedTrainIsGivenElseARandomAllowedLockedOneElseNone()
    {
        // randomLockedTrain gives the requested train while it is locked; asked for the unlocked
        // hst it gives steam rather than evil, and once steam is unlocked a null request gets null
        // while evil can still be asked for.
        var trains = Game.addEvilTrain();
        Assert.Equal("evil", trains.randomLockedTrain("evil").id);
        Assert.Equal("steam", trains.randomLockedTrain("hst").id);
        trains.trainById("steam").setUnlocked();
        Assert.Null(trains.randomLockedTrain(null));
        Assert.Equal("evil", trains.randomLockedTrain("evil").id);
    }
}
