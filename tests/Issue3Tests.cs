/*
 * Runs a level scene end to end through the Game and Data helpers. Each test builds a level with
 * Game.level, adds any extra tracks, vehicles, triggers or props, and only then calls Game.play.
 * It then drives the scene with taps and simulated time (Game.seconds, Game.frames, Game.until)
 * and checks HUD text, positions, audio and saved data. Because objects are configured before
 * play, fields set after Game.play are read by the scene only while it runs, not at start-up.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayLevelTests
{
    /// <summary>
    /// Level id that the win test checks in saved ratings and in the just-completed record.
    /// </summary>
    static readonly LevelId levelId = new LevelId(WorldId.grasslandsWorld, 1);

    /// <summary>
    /// xUnit creates a new instance for every test method, so Game.reset runs before each test
    /// instead of once for the class.
    /// </summary>
    public PlayLevelTests() { Game.reset(); }

    /// <summary>
    /// Looks up a named member of the level's canvas through Game.get and casts it, so a wrong T
    /// throws InvalidCastException instead of returning null.
    /// </summary>
    static T ui<T>(Game.LevelScene level, string name) { return (T)Game.get(level.canvas, name); }

    /// <summary>
    /// Uses activeSelf, which reports only the screen's own active flag and not whether its parents
    /// are active.
    /// </summary>
    static bool shows(Game.LevelScene level, string screen) { return ui<Component>(level, screen).gameObject.activeSelf; }

    /// <summary>
    /// The tests lay their track and roads along +z, so a vehicle's world z measures how far it has
    /// travelled.
    /// </summary>
    static float z(Component component) { return component.transform.position.z; }

    /// <summary>
    /// Returns the name of the clip loaded on the canvas audio handler's musicPlayer, so a test can
    /// tell win music from game-over music.
    /// </summary>
    static string music(Game.LevelScene level) { return ((AudioSource)Game.get(level.canvas.audioHandler, "musicPlayer")).clip.name; }

    [Fact]
    public void theLevelStartsWithItsHudTheIntroAndConnectedTracksAndTheClockCountsDown()
    {
        // Coins are added before the level is built, so the HUD's coin total starts at 25.
        Data.data().changeCoins(25);
        var level = Game.level();
        Game.play(level);

        var intro = ui<GameIntroScreen>(level, "introScreen");
        var stats = ui<StatsPanel>(level, "stats");
        Assert.True(intro.gameObject.activeSelf);
        Assert.Equal("world 2-1 title", ((Text)Game.get(intro, "levelName")).text);
        Assert.Equal("3", Game.shown(level.canvas, "passengersTotal"));
        Assert.Equal("25", Game.shown(level.canvas, "coinsTotal"));
        Assert.Equal("30", Game.shown(stats, "timeLeft"));
        // Consecutive pieces are linked: the point after piece 0's end is piece 1's start, and the
        // train is heading toward that point.
        Assert.Same(level.pieces[1].startPoint, level.pieces[0].endPoint.next);
        Assert.Same(level.pieces[1].startPoint, level.train.toPoint);
        Assert.Equal(3.5f, z(level.train), 3);

        var introFade = ((Fade)Game.get(intro, "fade")).GetComponent<CanvasGroup>();
        // At 1.9 s the intro fade is still fully opaque, and at 3.1 s it has reached zero.
        Game.seconds(1.9f);
        Assert.Equal(1, introFade.alpha);
        Game.seconds(1.2f);
        Assert.Equal(0, introFade.alpha);
        Assert.Equal("27", Game.shown(stats, "timeLeft"));
        // The clock shows 27 seconds left, and the green clock's start of 0.1 equals the 3 seconds
        // gone out of 30.
        Assert.Equal(0.1f, ((ClockParent)Game.get(stats, "clock")).greenClock.start, 3);
        // The station has no passenger types, so it spawns no one.
        Assert.Empty(Object.FindObjectsOfType<Person>());
    }

    [Fact]
    public void tapsOnAWagonStopAndStartItsTrainAndTheWagonsFollow()
    {
        var level = Game.level();
        Game.play(level);

        // Tapping the wagon, not only the engine, starts the train and its engine sound.
        Game.tap(level.wagon);
        Assert.False(level.train.stopped);
        Assert.True(level.train.mesh.GetComponent<AudioSource>().isPlaying);
        Game.seconds(0.5f);
        // The train starts at z 3.5, so after half a second it has moved more than one unit, and
        // the wagon trails it by about one unit.
        Assert.True(z(level.train) > 4.5f);
        Assert.InRange(z(level.train) - z(level.wagon), 0.99f, 1.01f);

        Game.tap(level.train);
        // The position is sampled only after a full second, so any slowing after the tap is over
        // before the train is checked for standing still.
        Game.seconds(1);
        float stoppedAt = z(level.train);
        Game.seconds(0.5f);
        Assert.True(level.train.stopped);
        Assert.Equal(stoppedAt, z(level.train));

        // With userControl off, taps are ignored, so the stopped train stays stopped.
        level.train.userControl = false;
        Game.tap(level.train);
        Assert.True(level.train.stopped);
    }

    [Fact]
    public void aTapOnASwitchFlipsItsBranchOnceNoWagonIsInside()
    {
        // A three-piece level ends at z 12, where the switch is placed. The turn track starts two
        // units along an 8-degree branch and the straight track starts at z 14.
        var level = Game.level(3);
        var turned = Quaternion.Euler(0, 8, 0);
        var straight = Game.track(level.root, new Vector3(0, 0, 14), Quaternion.identity);
        var turn = Game.track(level.root, new Vector3(0, 0, 12) + turned * new Vector3(0, 0, 2), turned);
        // The collider and the Interactable layer let Game.tap hit the switch, the same layer the
        // tappable button in the trigger test uses.
        var trackSwitch = Game.add<TrackSwitch>(level.root, "Switch", new Vector3(0, 0, 12), typeof(AudioSource), typeof(BoxCollider));
        trackSwitch.GetComponent<BoxCollider>().center = Vector3.up;
        trackSwitch.gameObject.layer = LayerMask.NameToLayer("Interactable");
        trackSwitch.fromConnector = Game.add<TrackConnector>(trackSwitch.transform, "From", Vector3.zero);
        // The from connector is turned 180 degrees so that it faces back along the incoming track.
        trackSwitch.fromConnector.transform.localRotation = Quaternion.Euler(0, 180, 0);
        trackSwitch.toConnector = Game.add<TrackConnector>(trackSwitch.transform, "To", Vector3.zero);
        // Arrow 0 marks the straight branch and arrow 1 marks the turn. Only the arrow of the
        // selected branch is expected to be enabled.
        trackSwitch.arrows = new[] { Game.part(trackSwitch.transform, "Straight", Vector3.forward, typeof(MeshRenderer)), Game.part(trackSwitch.transform, "Turn", turned * Vector3.forward, typeof(MeshRenderer)) };
        Game.set(trackSwitch, "triggerEvent", new UnityEvent());
        // This trigger counts the wagons inside the switch in insideObjects, which decides whether
        // a tap may change the route.
        Game.trigger<TrackSwichCollider>(trackSwitch.transform, "Inside", Vector3.zero, Vector3.one);
        Game.play(level);

        var main = level.pieces[2].endPoint;
        // Before any tap, the turn branch is selected and its arrow is shown.
        Assert.Same(turn.startPoint, main.next);
        Assert.True(trackSwitch.arrows[1].GetComponent<Renderer>().enabled);
        Game.tap(trackSwitch);
        Assert.Same(straight.startPoint, main.next);
        Assert.True(trackSwitch.arrows[0].GetComponent<Renderer>().enabled);

        Game.tap(level.train);
        Game.until(() => trackSwitch.insideObjects > 0);
        // A tap while a wagon is inside switches the arrow at once but keeps the straight
        // connection. The track follows only one frame after the switch is empty.
        Game.tap(trackSwitch);
        Assert.True(trackSwitch.arrows[1].GetComponent<Renderer>().enabled);
        Assert.Same(straight.startPoint, main.next);
        Game.until(() => trackSwitch.insideObjects == 0);
        Game.frames(1);
        Assert.Same(turn.startPoint, main.next);
    }

    [Fact]
    public void deliveringThePassengerGoalWinsTheLevelAndSavesIt()
    {
        Data.data().changeCoins(25);
        // A stored one-star rating lets the test check that the earlier rating is kept in
        // justCompletedLevel.
        Data.data().setRating(levelId, Rating.oneStar);
        var hats = Data.data().worldController.worldDataForId(WorldId.grasslandsWorld).hats;
        hats.hat3 = new Sprite { name = "three hats" };
        var level = Game.level();
        // The station receives the level's three passengers, and its large spawnRate is set before
        // play.
        var start = Game.station(level.root, 6.5f, 0, 1);
        start.initialPassengers = 3;
        start.spawnRate = 1000;
        Game.play(level);

        Game.tap(level.train);
        // Delivering all three passengers raises the rating to three stars. Coins go from 25 to 28
        // and the levels-completed stat is incremented.
        Game.until(() => Data.data().getRating(levelId) == Rating.threeStars);
        Assert.Equal(levelId, Data.data().justCompletedLevel.Value.levelId);
        Assert.Equal(Rating.oneStar, Data.data().justCompletedLevel.Value.previousRating);
        Assert.Equal(28, Data.data().loadCoins());
        Assert.Equal(1, Data.data().steam.client.Stats.GetInt("stat_levels_completed"));

        // The win screen shows six seconds later with the three-hat sprite. Its coinsGained label
        // reads 0 while the total reads 28.
        Game.seconds(6);
        Assert.True(shows(level, "winScreen"));
        Assert.Equal("3", Game.shown(level.canvas, "passengersTransported"));
        Assert.Same(hats.hat3, ((Image)Game.get(ui<GameWinScreen>(level, "winScreen"), "hatImage")).sprite);
        Assert.Equal("28", Game.shown(level.canvas, "coinsTotal"));
        Assert.Equal("0", Game.shown(level.canvas, "coinsGained"));
        Assert.Equal("winMusic", music(level));
    }

    [Fact]
    public void twoTrainsMeetingInTheEditorsCrashContainerCrashAndTheirPassengersDie()
    {
        var level = Game.level();
        // The second train is turned 180 degrees at z 18 and drives back toward the level's train,
        // with its wagon one unit behind it at z 19.
        var other = Game.vehicle<Train>(level.root, "Other train", new Vector3(0, 0, 18));
        other.transform.rotation = Quaternion.Euler(0, 180, 0);
        other.wagon = Game.vehicle<Wagon>(level.root, "Other wagon", new Vector3(0, 0, 19));
        // The level editor puts its vehicles on the PieceInstance layer and its crashes in a container.
        foreach (var wagon in new[] { level.train, level.wagon, other, other.wagon }) wagon.gameObject.layer = LayerMask.NameToLayer("PieceInstance");
        // Crash pieces are parented to this container, as they are in the level editor.
        Wagon.crashParent = new GameObject("Crash Container").transform;
        // Fatalities add up to 2 + 1 + 2 = 5 across the three loaded vehicles.
        level.train.passengers = 2;
        other.passengers = 1;
        other.wagon.passengers = 2;
        Game.play(level);

        Game.tap(level.train);
        Game.tap(other);
        Game.until(() => !level.train);
        // Unity overloads the bool test of objects, so a destroyed train counts as false.
        Assert.False(other);
        Assert.Equal(5, Data.data().totalFatalities());
        Game.seconds(1.1f);
        Assert.True(shows(level, "gameOverScreen"));
        // A crash ends the game without the time-up label, which is shown only when time runs out.
        Assert.False(((GameObject)Game.get(ui<GameOverScreen>(level, "gameOverScreen"), "timeUpLabel")).activeSelf);
        Assert.Equal("gameOverMusic", music(level));
    }

    [Fact]
    public void aTrainRunningOffTheTrackCrashes()
    {
        // Three pieces and no switch, so the track ends at z 12 and the train runs off it.
        var level = Game.level(3);
        level.wagon.passengers = 2;
        Game.play(level);

        Game.tap(level.train);
        Game.until(() => !level.train);
        Assert.Equal(2, Data.data().totalFatalities());
        Game.seconds(1.1f);
        Assert.True(shows(level, "gameOverScreen"));
    }

    [Fact]
    public void atTheTimeLimitTheGameEndsAndTheTrainsExplodeOneByOne()
    {
        // A three-second limit. After 3.1 s the clock shows 0 and the game is over.
        var level = Game.level(timeLimit: 3);
        var other = Game.vehicle<Train>(level.root, "Other train", new Vector3(0, 0, 14));
        Game.play(level);

        Game.seconds(3.1f);
        Assert.Equal("0", Game.shown(ui<StatsPanel>(level, "stats"), "timeLeft"));
        // Pausing after the game is over leaves the pause screen hidden.
        level.canvas.onPause();
        // The trains explode in turn: at 0.5 s only the first is destroyed and the second follows
        // by 1.1 s, leaving two explosions.
        Game.seconds(0.5f);
        Assert.False(level.train);
        Assert.True(other);
        Game.seconds(0.6f);
        Assert.False(other);
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(part => part.name.StartsWith("Explosion")));
        Assert.True(shows(level, "gameOverScreen"));
        Assert.True(((GameObject)Game.get(ui<GameOverScreen>(level, "gameOverScreen"), "timeUpLabel")).activeSelf);
        Assert.False(shows(level, "pauseScreen"));
    }

    [Fact]
    public void pauseStopsTheLevelContinueResumesRetryReloadsAndReturnGoesToLevelSelect()
    {
        var level = Game.level();
        var stats = ui<StatsPanel>(level, "stats");
        Game.play(level);
        Game.tap(level.train);
        Game.seconds(1.1f);

        // Pausing freezes the train and the clock, so the clock stays at 29 through two paused
        // seconds and the station reports paused.
        level.canvas.onPause();
        float pausedAt = z(level.train);
        Game.seconds(2);
        Assert.True(shows(level, "pauseScreen"));
        Assert.Equal(pausedAt, z(level.train));
        Assert.Equal("29", Game.shown(stats, "timeLeft"));
        Assert.True(level.station.paused);

        // After Continue, the train moves again and another 1.1 s takes the clock to 28.
        level.canvas.onContinue();
        Game.seconds(1.1f);
        Assert.True(z(level.train) > pausedAt);
        Assert.Equal("28", Game.shown(stats, "timeLeft"));
        Assert.False(level.station.paused);

        // Retry destroys the level controller within one frame and reloads the scene named Test.
        level.canvas.onRetry();
        Game.frames(1);
        Assert.False(level.controller);
        Assert.Equal("Test", SceneManager.GetActiveScene().name);

        level = Game.level();
        Game.play(level);
        // Return first starts the screen fade, with alpha below 1 after one frame, and only later
        // loads Level select.
        level.canvas.onReturn();
        Game.frames(1);
        Assert.True(ui<Fade>(level, "screenFade").GetComponent<CanvasGroup>().alpha < 1);
        Game.until(() => SceneManager.GetActiveScene().name == "Level select");
    }

    [Fact]
    public void carsStopBehindOtherCarsAndHonkAtTrainsAndASignalBlinksAndRingsWhileATrainIsInside()
    {
        var level = Game.level();
        // A road lane runs parallel to the track at x 1.2. The slow car behind starts at its
        // beginning with a lookout trigger reaching ahead of it.
        var lane = Game.road(level.root, new Vector3(1.2f, 0, 6), 15);
        var behind = Game.car(level.root, "Car behind", new Vector3(1.2f, 0, 6), 0.05f);
        Game.trigger<CarLookout>(behind.transform, "Lookout", new Vector3(-0.6f, 0, 2.5f), new Vector3(2.4f, 1, 3));
        var ahead = new[] { Game.car(level.root, "Car 1", new Vector3(1.2f, 0, 8), 0.1f), Game.car(level.root, "Car 2", new Vector3(1.2f, 0, 9), 0.1f) };
        for (int i = 0; i < 2; i++)
        {
            // Each car ahead is put on the lane segment between child points i+2 and i+3, so they
            // start ahead of the car behind.
            ahead[i].fromPoint = lane.GetChild(i + 2).GetComponent<TrackPoint>();
            ahead[i].toPoint = lane.GetChild(i + 3).GetComponent<TrackPoint>();
        }
        // The signal's four-unit trigger is centred on the track at z 8. Its lamps use a stop
        // material and a go material.
        var signal = Game.trigger<Signal>(level.root, "Signal", new Vector3(0, 0, 8), new Vector3(1, 1, 4), typeof(AudioSource));
        signal.mesh = Game.add<MeshRenderer>(signal.transform, "Lamps", Vector3.up);
        signal.mesh.sharedMaterials = Game.materials("Signal Stop", "Signal-Go");
        Game.play(level);

        // The lookout sees both cars ahead, so the car behind starts stopped with two entries in
        // stops.
        Assert.True(behind.stopped);
        Assert.Equal(2, behind.stops.Count);
        Game.tap(level.train);
        var bell = signal.GetComponent<AudioSource>();
        Game.until(() => bell.isPlaying);
        var lamps = signal.mesh.materials;
        // While the train is inside the signal, the lamps alternate red and gray, swapping after
        // 0.3 s.
        Assert.Equal(new[] { Color.red, Color.gray }, lamps.Select(lamp => lamp.color));
        Game.seconds(0.3f);
        Assert.Equal(new[] { Color.gray, Color.red }, lamps.Select(lamp => lamp.color));
        // Once the cars ahead pass z 10.4 the car behind drives on, and it later honks.
        Game.until(() => !behind.stopped);
        Assert.True(ahead.All(car => z(car) > 10.4f));
        Game.until(() => behind.GetComponent<AudioSource>().isPlaying);
        Game.until(() => z(level.train) > 10.5f);
        // After the train passes z 10.5, the bell is silent and both lamps are gray.
        Assert.False(bell.isPlaying);
        Assert.Equal(new[] { Color.gray, Color.gray }, lamps.Select(lamp => lamp.color));
        Assert.True(z(behind) > 6.5f);
    }

    [Fact]
    public void aCarWaitsAtAWaitpointWhileItsLookoutHoldsACar()
    {
        var level = Game.level();
        // The waiting car uses the lane at x 10. A slow crossing car uses a second lane at x 13,
        // which the lookout covers near its start.
        var lane = Game.road(level.root, new Vector3(10, 0, 0), 12);
        Game.road(level.root, new Vector3(13, 0, 0), 12);
        var car = Game.car(level.root, "Car", new Vector3(10, 0, 0), 0.1f);
        Game.car(level.root, "Crossing car", new Vector3(13, 0, 0), 0.02f);
        var lookout = Game.trigger<Lookout>(level.root, "Lookout", new Vector3(13, 0, 1), new Vector3(1, 1, 4));
        var waitpoint = Game.add<LookoutWaitpoint>(level.root, "Waitpoint", Vector3.zero);
        waitpoint.lookouts = new List<Lookout> { lookout };
        // The waitpoint sits on the car's lane between child points 1 and 2, so the car stops
        // there.
        waitpoint.fromPoint = lane.GetChild(1).GetComponent<TrackPoint>();
        waitpoint.toPoint = lane.GetChild(2).GetComponent<TrackPoint>();
        Game.play(level);

        Game.until(() => car.stopped);
        // The car halts with "waiting" in stops and keeps still while the lookout holds the
        // crossing car.
        Assert.Contains("waiting", car.stops);
        Game.seconds(1);
        float waitingAt = z(car);
        Game.seconds(1);
        Assert.Equal(waitingAt, z(car));
        Assert.NotEmpty(lookout.objectsInside);
        // When the crossing car leaves the lookout, the waiting car moves on, covering more than
        // one unit in a second.
        Game.until(() => !car.stopped);
        Assert.Empty(lookout.objectsInside);
        Game.seconds(1);
        Assert.True(z(car) > waitingAt + 1);
    }

    [Fact]
    public void theTutorialLeadsThePlayerAndEndsAtLevelSelect()
    {
        var level = Game.level();
        Game.road(level.root, new Vector3(10, 0, 0), 12);
        var car = Game.car(level.root, "Car", new Vector3(10, 0, 0), 0.06f);
        // The tutorial is added to the level controller and its private references are set by
        // name. Game.wire is called before the gamepad is read.
        var tutorial = level.controller.gameObject.AddComponent<TutorialController>();
        var hand = Game.add<FloatingUI>(level.canvas.transform, "Hand", Vector3.zero, typeof(RectTransform), typeof(Fade));
        // The hand starts hidden so the test can see the tutorial fade it in.
        hand.GetComponent<CanvasGroup>().alpha = 0;
        var text = Game.add<Text>(level.canvas.transform, "Text", Vector3.zero, typeof(Fade));
        Game.set(tutorial, "train", level.train);
        Game.set(tutorial, "vehicle", car);
        Game.set(tutorial, "levelController", level.controller);
        Game.set(tutorial, "handFade", hand.GetComponent<Fade>());
        Game.set(tutorial, "tutorialText", text);
        Game.set(tutorial, "tutorialSmallText", Game.add<Text>(level.canvas.transform, "Small text", Vector3.zero, typeof(Fade)));
        var gamepad = (TutorialGamepad)Game.get(Game.wire(tutorial), "gamepad");
        ((TrainEvent)Game.get(level.train, "startEvent")).AddListener(train => tutorial.onStartTrain());
        // The tutorial's camera keeps taps on while it follows the train.
        level.root.GetComponentInChildren<CameraHandler>(true).disableInteractionOnFollow = false;
        Game.play(level);

        // With a tutorial present, the intro screen stays hidden and the camera follows the train.
        Assert.False(shows(level, "introScreen"));
        Assert.Same(level.train.gameObject, Camera.main.GetComponent<CameraHandler>().following);
        // slowDown drops the car from 0.06 to 0.02, and the first tap sets the train's speed to
        // 0.1.
        tutorial.slowDown();
        Assert.Equal(0.02f, car.speed, 5);
        Game.tap(level.train);
        Assert.Equal(0.1f, level.train.speed, 5);
        Game.tap(level.train);
        Game.seconds(2.6f);
        // 2.6 s after the second tap, the prompt asks for another click and the hand is fully
        // visible.
        Assert.Equal("Click again!", text.text);
        Assert.Equal(1, hand.GetComponent<CanvasGroup>().alpha);
        tutorial.showFinger(car.gameObject);
        Assert.Same(car.gameObject, hand.attachedTo);

        // Gamepad mode hides the hand, and the same text key then gives gamepad wording.
        tutorial.switchToGamepadMode();
        Assert.False(hand.gameObject.activeSelf);
        tutorial.showText("intro click again");
        Assert.Equal("Press the button again!", text.text);
        gamepad.setStateByString("showPressTrigger");
        var leftImage = ((Component)Game.get(gamepad, "leftGamepad")).GetComponent<Image>();
        Assert.Equal("controllerTrigger", leftImage.sprite.name);
        // Holding Alt for one frame changes the left trigger image to its pressed sprite.
        Input.Set("Alt", true);
        Game.frames(1);
        Input.Set("Alt", false);
        Assert.Equal("controllerTriggerDown", leftImage.sprite.name);

        // Ending the tutorial loads Level select within 3.1 s.
        tutorial.end();
        Game.seconds(3.1f);
        Assert.Equal("Level select", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void levelTriggersAnswerTheTrainsAndTaps()
    {
        var level = Game.level();
        int nth = 0, taps = 0;
        // The bell at z 6 lies on the train's path. Its counter has a count of 1, so the first
        // train to pass fires nth.
        var bell = Game.trigger<PlaySoundOnTrain>(level.root, "Bell", new Vector3(0, 0, 6), Vector3.one, typeof(AudioSource));
        var counter = Game.wire(bell.gameObject.AddComponent<OnNthTrigger>());
        Game.set(counter, "count", 1);
        ((UnityEvent)Game.get(counter, "trigger")).AddListener(() => nth++);
        var onTrain = (TrainEvent)Game.get(Game.wire(bell.gameObject.AddComponent<OnTrainTrigger>()), "onTrigger");
        // The listener also checks that the train passed to the event is the level's own train.
        onTrain.AddListener(train => { Assert.Same(level.train, train); counter.countDown(); });
        // This bell rings only for the evil train, so it stays silent for the ordinary one.
        var evilBell = Game.trigger<PlaySoundOnTrain>(level.root, "Evil bell", new Vector3(0, 0, 6), Vector3.one, typeof(AudioSource));
        Game.set(evilBell, "onlyEvilTrain", true);
        var button = Game.add<InteractionTrigger>(level.root, "Button", new Vector3(-3, 0, 0), typeof(BoxCollider));
        button.gameObject.layer = LayerMask.NameToLayer("Interactable");
        button.onInteract.AddListener(() => taps++);
        // A tunnel at z 15 hides the train's control indicator while the train is inside it.
        Game.trigger<HideTrainControl>(level.root, "Tunnel", new Vector3(0, 0, 15), new Vector3(1, 1, 4));
        level.train.controlIndicator = Game.add<FloatingUI>(level.canvas.transform, "Control", Vector3.zero, typeof(RectTransform), typeof(Fade));
        level.train.controlIndicator.attachedTo = level.train.gameObject;
        var control = level.train.controlIndicator.GetComponent<CanvasGroup>();
        Game.play(level);

        Game.tap(button);
        // A tap on the button runs its onInteract listener.
        Assert.Equal(1, taps);
        Game.tap(level.train);
        Game.until(() => nth > 0);
        Assert.True(bell.GetComponent<AudioSource>().isPlaying);
        Assert.False(evilBell.GetComponent<AudioSource>().isPlaying);
        // hideTrainControlsInside counts the tunnels around the train. The indicator fades to 0
        // about 0.6 s after entering and back to 1 after leaving.
        Game.until(() => level.train.hideTrainControlsInside == 1);
        Game.seconds(0.6f);
        Assert.Equal(0, control.alpha);
        Game.until(() => level.train.hideTrainControlsInside == 0);
        Game.seconds(0.6f);
        Assert.Equal(1, control.alpha);
    }

    [Fact]
    public void levelPropsPlayOnTheirOwn()
    {
        // A fixed seed makes the props' random behaviour repeat, and each fireChance of 100 makes
        // every prop fire.
        Random.InitState(1);
        var dynamite = Game.wire(Game.add<Dynamite>(null, "Dynamite", Vector3.zero, typeof(ParticleSystem), typeof(AudioSource)));
        Game.set(dynamite, "fireChance", 100f);
        var catapult = Game.wire(Game.add<Catapult>(null, "Catapult", Vector3.zero, typeof(Animator)));
        Game.set(catapult, "fireChance", 100f);
        var dragon = Game.wire(Game.add<Dragon>(null, "Dragon", Vector3.zero, typeof(Animator), typeof(ParticleSystem)));
        Game.set(dragon, "fireChance", 100f);
        // The dragon's fire sound gets a one-second clip, and the eagle and announcer get
        // 100-second clips.
        Game.get<AudioSource>(dragon, "fireSound").clip = new AudioClip { length = 1 };
        var bird = Game.part(null, "Bird", Vector3.zero);
        var body = Game.part(bird.transform, "Body", Vector3.zero).transform;
        bird.AddComponent<Bird>();
        var eagle = Game.add<EagleRoar>(null, "Eagle", Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>();
        eagle.clip.length = 100;
        var announcer = Game.add<Announcer>(null, "Announcer", Vector3.zero, typeof(AudioSource));
        announcer.audioClips = new[] { new AudioClip { name = "Next stop", length = 100 } };
        var smoke = Game.add<Presimulate>(null, "Smoke", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        var grown = Game.add<SpawnResizer>(null, "Grown", Vector3.zero);

        // Bird turns itself as soon as it is added, before any frame runs.
        Assert.NotEqual(0, bird.transform.eulerAngles.y);
        Game.frames(2);
        Assert.True(dynamite.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(dynamite.GetComponent<AudioSource>().isPlaying);
        // triggersSet stores entries as "#" plus the trigger's hash, so the names are hashed with
        // Animator.StringToHash to match.
        Assert.Contains("#" + Animator.StringToHash("Shoot"), catapult.GetComponent<Animator>().triggersSet);
        Assert.Contains("#" + Animator.StringToHash("FIRE!"), dragon.GetComponent<Animator>().triggersSet);
        Assert.True(smoke.isPlaying);
        // Bird places its body ten units from the bird's centre.
        Assert.Equal(10, body.localPosition.magnitude, 3);
        // Entering the fire-breath state makes the dragon start its particles and fire sound
        // within 1.6 s.
        dragon.GetComponent<Animator>().Play("Dragon Armature|FireBreath");
        Game.seconds(1.6f);
        Assert.True(dragon.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(((AudioSource)Game.get(dragon, "fireSound")).isPlaying);
        // SpawnResizer leaves the object at half scale and then disables itself.
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), grown.transform.localScale);
        Assert.False(grown.enabled);
        Game.frames(40, 1);
        Assert.True(eagle.isPlaying);
        Game.until(() => announcer.GetComponent<AudioSource>().isPlaying, 100000);
    }
}
