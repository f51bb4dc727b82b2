using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayLevelTests
{
    static readonly LevelId levelId = new LevelId(WorldId.grasslandsWorld, 1);

    public PlayLevelTests() { Game.reset(); }

    static T screen<T>(Game.LevelScene level, string name) { return (T)Game.get(level.canvas, name); }

    static float z(Component component) { return component.transform.position.z; }

    [Fact]
    public void theLevelStartsWithItsHudTheIntroAndConnectedTracksAndTheClockCountsDown()
    {
        Data.data().changeCoins(25);
        var level = Game.level();
        Game.play(level);

        var intro = screen<GameIntroScreen>(level, "introScreen");
        var stats = screen<StatsPanel>(level, "stats");
        Assert.True(intro.gameObject.activeSelf);
        Assert.Equal("world 2-1 title", ((Text)Game.get(intro, "levelName")).text);
        Assert.Equal("3", Game.shown(level.canvas, "passengersTotal"));
        Assert.Equal("25", Game.shown(level.canvas, "coinsTotal"));
        Assert.Equal("30", Game.shown(stats, "timeLeft"));
        Assert.Same(level.pieces[1].startPoint, level.pieces[0].endPoint.next);
        Assert.Same(level.pieces[0].endPoint, level.pieces[1].startPoint.previous);
        Assert.Same(level.pieces[1].startPoint, level.train.toPoint);
        Assert.Equal(3.5f, z(level.train), 3);

        var introFade = ((Fade)Game.get(intro, "fade")).GetComponent<CanvasGroup>();
        Game.seconds(1.9f);
        Assert.Equal(1, introFade.alpha);
        Game.seconds(1.2f);
        Assert.Equal(0, introFade.alpha);
        Assert.Equal("27", Game.shown(stats, "timeLeft"));
        Assert.Equal(0.1f, ((ClockParent)Game.get(stats, "clock")).greenClock.start, 3);
        // The destination station has no passenger types, so it spawns no one.
        Assert.Empty(Object.FindObjectsOfType<Person>());
    }

    [Fact]
    public void tapsOnAWagonStopAndStartItsTrainAndTheWagonsFollow()
    {
        var level = Game.level();
        Game.play(level);

        Game.tap(level.wagon);
        Assert.False(level.train.stopped);
        Assert.True(level.train.mesh.GetComponent<AudioSource>().isPlaying);
        Game.seconds(0.5f);
        Assert.True(z(level.train) > 4.5f);
        Assert.InRange(z(level.train) - z(level.wagon), 0.99f, 1.01f);

        Game.tap(level.train);
        Game.seconds(1);
        float stoppedAt = z(level.train);
        Game.seconds(0.5f);
        Assert.True(level.train.stopped);
        Assert.Equal(stoppedAt, z(level.train));

        level.train.userControl = false;
        Game.tap(level.train);
        Assert.True(level.train.stopped);
    }

    [Fact]
    public void aTapOnASwitchFlipsItsBranchOnceNoWagonIsInside()
    {
        var level = Game.level(3);
        var straight = Game.track(level.root, new Vector3(0, 0, 14), Quaternion.identity);
        var turn = Game.track(level.root, new Vector3(0, 0, 12) + Quaternion.Euler(0, 8, 0) * new Vector3(0, 0, 2), Quaternion.Euler(0, 8, 0));
        var trackSwitch = Game.part(level.root, "Switch", new Vector3(-1.5f, 0, 12), typeof(BoxCollider), typeof(AudioSource), typeof(TrackSwitch)).GetComponent<TrackSwitch>();
        trackSwitch.gameObject.layer = LayerMask.NameToLayer("Interactable");
        trackSwitch.fromConnector = Game.part(trackSwitch.transform, "From", new Vector3(1.5f, 0, 0), typeof(TrackConnector)).GetComponent<TrackConnector>();
        trackSwitch.fromConnector.transform.localRotation = Quaternion.Euler(0, 180, 0);
        trackSwitch.toConnector = Game.part(trackSwitch.transform, "To", new Vector3(1.5f, 0, 0), typeof(TrackConnector)).GetComponent<TrackConnector>();
        trackSwitch.arrows = new[] { Game.part(trackSwitch.transform, "Straight", new Vector3(1.5f, 0, 1), typeof(MeshRenderer)), Game.part(trackSwitch.transform, "Turn", new Vector3(1.5f, 0, 0) + Quaternion.Euler(0, 8, 0) * Vector3.forward, typeof(MeshRenderer)) };
        Game.set(trackSwitch, "triggerEvent", new UnityEvent());
        Game.part(trackSwitch.transform, "Inside", new Vector3(1.5f, 0, 0), typeof(BoxCollider), typeof(TrackSwichCollider)).GetComponent<BoxCollider>().isTrigger = true;
        Game.play(level);

        var main = level.pieces[2].endPoint;
        Assert.Same(turn.startPoint, main.next);
        Assert.True(trackSwitch.arrows[1].GetComponent<Renderer>().enabled);
        Game.tap(trackSwitch);
        Assert.Same(straight.startPoint, main.next);
        Assert.True(trackSwitch.arrows[0].GetComponent<Renderer>().enabled);

        Game.tap(level.train);
        Game.until(() => trackSwitch.insideObjects > 0);
        Game.tap(trackSwitch);
        Assert.True(trackSwitch.arrows[1].GetComponent<Renderer>().enabled);
        Assert.Same(straight.startPoint, main.next);
        Game.until(() => trackSwitch.insideObjects == 0);
        Game.frames(1);
        Assert.Same(turn.startPoint, main.next);
    }

    static HatTheme hatTheme()
    {
        var hats = Data.data().worldController.worldDataForId(WorldId.grasslandsWorld).hats;
        hats.hat1 = new Sprite { name = "one hat" };
        hats.hat2 = new Sprite { name = "two hats" };
        hats.hat3 = new Sprite { name = "three hats" };
        return hats;
    }

    [Fact]
    public void deliveringThePassengerGoalWinsTheLevelAndSavesIt()
    {
        Data.data().changeCoins(25);
        Data.data().setRating(levelId, Rating.oneStar);
        var hats = hatTheme();
        var level = Game.level();
        var start = Game.station(level.root, 6.5f, 0, 1);
        start.initialPassengers = 3;
        start.spawnRate = 1000;
        Game.play(level);

        Game.tap(level.train);
        Game.until(() => Data.data().getRating(levelId) == Rating.threeStars);
        Assert.Equal(levelId, Data.data().justCompletedLevel.Value.levelId);
        Assert.Equal(Rating.oneStar, Data.data().justCompletedLevel.Value.previousRating);
        Assert.Equal(28, Data.data().loadCoins());
        Assert.Equal(1, Data.data().steam.client.Stats.GetInt("stat_levels_completed"));

        Game.seconds(6);
        var win = screen<GameWinScreen>(level, "winScreen");
        Assert.True(win.gameObject.activeSelf);
        Assert.Equal("3", Game.shown(level.canvas, "passengersTransported"));
        Assert.Same(hats.hat3, ((Image)Game.get(win, "hatImage")).sprite);
        Assert.Equal("28", Game.shown(level.canvas, "coinsTotal"));
        Assert.Equal("0", Game.shown(level.canvas, "coinsGained"));
        Assert.Equal("winMusic", ((AudioSource)Game.get(level.canvas.audioHandler, "musicPlayer")).clip.name);
    }

    [Fact]
    public void theRatingComesFromTheTimeLeftAndOnlyABetterOneIsSaved()
    {
        Data.data().setRating(levelId, Rating.threeStars);
        var hats = hatTheme();
        var level = Game.level();
        Game.play(level);

        Game.seconds(12);
        level.controller.didTransportPassengers(3);
        Assert.Equal(Rating.threeStars, Data.data().getRating(levelId));
        Assert.Null(Data.data().justCompletedLevel);
        Assert.Equal(3, Data.data().loadCoins());
        Game.seconds(6);
        Assert.Same(hats.hat2, ((Image)Game.get(screen<GameWinScreen>(level, "winScreen"), "hatImage")).sprite);
    }

    [Fact]
    public void twoTrainsMeetingInTheEditorsCrashContainerCrashAndTheirPassengersDie()
    {
        var level = Game.level();
        var other = Game.vehicle<Train>(level.root, "Other train", new Vector3(0, 0, 18));
        other.transform.rotation = Quaternion.Euler(0, 180, 0);
        other.wagon = Game.vehicle<Wagon>(level.root, "Other wagon", new Vector3(0, 0, 19));
        // The level editor puts its vehicles on the PieceInstance layer and its crashes in a container.
        foreach (var wagon in new[] { level.train, level.wagon, other, other.wagon }) wagon.gameObject.layer = LayerMask.NameToLayer("PieceInstance");
        Wagon.crashParent = new GameObject("Crash Container").transform;
        level.train.passengers = 2;
        other.passengers = 1;
        other.wagon.passengers = 2;
        Game.play(level);

        Game.tap(level.train);
        Game.tap(other);
        Game.until(() => !level.train);
        Assert.False(other);
        Assert.Equal(5, Data.data().totalFatalities());
        Game.seconds(1.1f);
        var gameOver = screen<GameOverScreen>(level, "gameOverScreen");
        Assert.True(gameOver.gameObject.activeSelf);
        Assert.False(((GameObject)Game.get(gameOver, "timeUpLabel")).activeSelf);
        var music = (AudioSource)Game.get(level.canvas.audioHandler, "musicPlayer");
        Assert.Equal("gameOverMusic", music.clip.name);
        Assert.False(music.loop);
    }

    [Fact]
    public void aTrainRunningOffTheTrackCrashes()
    {
        var level = Game.level(3);
        level.wagon.passengers = 2;
        Game.play(level);

        Game.tap(level.train);
        Game.until(() => !level.train);
        Assert.Equal(2, Data.data().totalFatalities());
        Game.seconds(1.1f);
        Assert.True(screen<GameOverScreen>(level, "gameOverScreen").gameObject.activeSelf);
    }

    [Fact]
    public void atTheTimeLimitTheGameEndsAndTheTrainsExplodeOneByOne()
    {
        var level = Game.level(timeLimit: 3);
        var other = Game.vehicle<Train>(level.root, "Other train", new Vector3(0, 0, 14));
        Game.play(level);

        Game.seconds(3.1f);
        Assert.Equal("0", Game.shown(screen<StatsPanel>(level, "stats"), "timeLeft"));
        level.canvas.onPause();
        Game.seconds(0.5f);
        Assert.False(level.train);
        Assert.True(other);
        Game.seconds(0.6f);
        Assert.False(other);
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(part => part.name.StartsWith("Explosion")));
        var gameOver = screen<GameOverScreen>(level, "gameOverScreen");
        Assert.True(gameOver.gameObject.activeSelf);
        Assert.True(((GameObject)Game.get(gameOver, "timeUpLabel")).activeSelf);
        Assert.False(screen<GamePauseScreen>(level, "pauseScreen").gameObject.activeSelf);
    }

    [Fact]
    public void pauseStopsTheLevelContinueResumesRetryReloadsAndReturnGoesToLevelSelect()
    {
        var level = Game.level();
        var stats = screen<StatsPanel>(level, "stats");
        Game.play(level);
        Game.tap(level.train);
        Game.seconds(1.1f);

        level.canvas.onPause();
        float pausedAt = z(level.train);
        Game.seconds(2);
        Assert.True(screen<GamePauseScreen>(level, "pauseScreen").gameObject.activeSelf);
        Assert.Equal(pausedAt, z(level.train));
        Assert.Equal("29", Game.shown(stats, "timeLeft"));
        Assert.True(level.station.paused);

        level.canvas.onContinue();
        Game.seconds(1.1f);
        Assert.True(z(level.train) > pausedAt);
        Assert.Equal("28", Game.shown(stats, "timeLeft"));
        Assert.False(level.station.paused);

        level.canvas.onRetry();
        Game.frames(1);
        Assert.False(level.controller);
        Assert.Equal("Test", SceneManager.GetActiveScene().name);

        level = Game.level();
        Game.play(level);
        level.canvas.onReturn();
        Game.frames(1);
        Assert.True(((Fade)Game.get(level.canvas, "screenFade")).GetComponent<CanvasGroup>().alpha < 1);
        Game.until(() => SceneManager.GetActiveScene().name == "Level select");
    }

    [Fact]
    public void carsDriveTheirLaneStopBehindOtherCarsAndHonkAtTrains()
    {
        var level = Game.level();
        var lane = Game.road(level.root, new Vector3(1.2f, 0, 6), 15);
        var behind = Game.car(level.root, "Car behind", new Vector3(1.2f, 0, 6), 0.05f);
        var lookout = Game.part(behind.transform, "Lookout", new Vector3(-0.6f, 0, 2.5f), typeof(BoxCollider), typeof(CarLookout)).GetComponent<BoxCollider>();
        lookout.isTrigger = true;
        lookout.size = new Vector3(2.4f, 1, 3);
        var ahead = new[] { Game.car(level.root, "Car 1", new Vector3(1.2f, 0, 8), 0.1f), Game.car(level.root, "Car 2", new Vector3(1.2f, 0, 9), 0.1f) };
        for (int i = 0; i < 2; i++)
        {
            ahead[i].fromPoint = lane.GetChild(i + 2).GetComponent<TrackPoint>();
            ahead[i].toPoint = lane.GetChild(i + 3).GetComponent<TrackPoint>();
        }
        Game.play(level);

        Assert.True(behind.stopped);
        Assert.Equal(2, behind.stops.Count);
        Game.tap(level.train);
        Game.until(() => !behind.stopped);
        Assert.True(ahead.All(car => z(car) > 10.4f));
        Game.until(() => behind.GetComponent<AudioSource>().isPlaying);
        Game.seconds(1);
        Assert.True(z(behind) > 7);
    }

    [Fact]
    public void aCarWaitsAtAWaitpointWhileItsLookoutHoldsACar()
    {
        var level = Game.level();
        var lane = Game.road(level.root, new Vector3(10, 0, 0), 12);
        Game.road(level.root, new Vector3(13, 0, 0), 12);
        var car = Game.car(level.root, "Car", new Vector3(10, 0, 0), 0.1f);
        Game.car(level.root, "Crossing car", new Vector3(13, 0, 0), 0.02f);
        var lookout = Game.part(level.root, "Lookout", new Vector3(13, 0, 1), typeof(BoxCollider), typeof(Lookout)).GetComponent<Lookout>();
        lookout.GetComponent<BoxCollider>().isTrigger = true;
        lookout.GetComponent<BoxCollider>().size = new Vector3(1, 1, 4);
        var waitpoint = Game.part(level.root, "Waitpoint", new Vector3(10, 0, 1.5f), typeof(LookoutWaitpoint)).GetComponent<LookoutWaitpoint>();
        waitpoint.lookouts = new List<Lookout> { lookout };
        waitpoint.fromPoint = lane.GetChild(1).GetComponent<TrackPoint>();
        waitpoint.toPoint = lane.GetChild(2).GetComponent<TrackPoint>();
        Game.play(level);

        Game.until(() => car.stopped);
        Assert.Contains("waiting", car.stops);
        Game.seconds(1);
        float waitingAt = z(car);
        Game.seconds(1);
        Assert.Equal(waitingAt, z(car));
        Assert.NotEmpty(lookout.objectsInside);
        Game.until(() => !car.stopped);
        Assert.Empty(lookout.objectsInside);
        Game.seconds(1);
        Assert.True(z(car) > waitingAt + 1);
    }

    [Fact]
    public void aSignalBlinksAndRingsWhileATrainIsInside()
    {
        var level = Game.level();
        var signal = Game.part(level.root, "Signal", new Vector3(0, 0, 8), typeof(BoxCollider), typeof(AudioSource), typeof(Signal)).GetComponent<Signal>();
        signal.GetComponent<BoxCollider>().isTrigger = true;
        signal.GetComponent<BoxCollider>().size = new Vector3(1, 1, 4);
        signal.mesh = Game.part(signal.transform, "Lamps", new Vector3(1, 2, 0), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        signal.mesh.sharedMaterials = Game.materials("Signal Stop", "Signal-Go");
        Game.play(level);

        Game.tap(level.train);
        var bell = signal.GetComponent<AudioSource>();
        Game.until(() => bell.isPlaying);
        var lamps = signal.mesh.materials;
        Assert.Equal(new[] { Color.red, Color.gray }, lamps.Select(lamp => lamp.color));
        Game.seconds(0.3f);
        Assert.Equal(new[] { Color.gray, Color.red }, lamps.Select(lamp => lamp.color));
        Game.until(() => z(level.train) > 10.5f);
        Assert.False(bell.isPlaying);
        Assert.Equal(new[] { Color.gray, Color.gray }, lamps.Select(lamp => lamp.color));
    }

    [Fact]
    public void theTutorialLeadsThePlayerAndEndsAtLevelSelect()
    {
        var level = Game.level();
        Game.road(level.root, new Vector3(10, 0, 0), 12);
        var car = Game.car(level.root, "Car", new Vector3(10, 0, 0), 0.06f);
        var tutorial = level.controller.gameObject.AddComponent<TutorialController>();
        var hand = Game.part(level.canvas.transform, "Hand", Vector3.zero, typeof(RectTransform), typeof(Fade), typeof(FloatingUI));
        hand.GetComponent<CanvasGroup>().alpha = 0;
        var text = Game.part(level.canvas.transform, "Text", Vector3.zero, typeof(Text), typeof(Fade)).GetComponent<Text>();
        var smallText = Game.part(level.canvas.transform, "Small text", Vector3.zero, typeof(Text), typeof(Fade)).GetComponent<Text>();
        Game.set(tutorial, "train", level.train);
        Game.set(tutorial, "vehicle", car);
        Game.set(tutorial, "levelController", level.controller);
        Game.set(tutorial, "handFade", hand.GetComponent<Fade>());
        Game.set(tutorial, "tutorialText", text);
        Game.set(tutorial, "tutorialSmallText", smallText);
        var gamepad = (TutorialGamepad)Game.get(Game.wire(tutorial), "gamepad");
        ((TrainEvent)Game.get(level.train, "startEvent")).AddListener(train => tutorial.onStartTrain());
        // The tutorial's camera keeps taps on while it follows the train.
        var cameraHandler = level.root.GetComponentInChildren<CameraHandler>(true);
        cameraHandler.disableInteractionOnFollow = false;
        Game.play(level);

        Assert.False(screen<GameIntroScreen>(level, "introScreen").gameObject.activeSelf);
        Assert.Same(level.train.gameObject, cameraHandler.following);
        tutorial.slowDown();
        Assert.Equal(0.1f / 3, level.train.speed, 5);
        Assert.Equal(0.02f, car.speed, 5);
        Game.tap(level.train);
        Assert.Equal(0.1f, level.train.speed, 5);
        Game.tap(level.train);
        Game.seconds(2.6f);
        Assert.Equal("Click again!", text.text);
        Assert.Equal(1, hand.GetComponent<CanvasGroup>().alpha);

        tutorial.showSmallText("tutorial small");
        Assert.Equal("tutorial small", smallText.text);
        tutorial.showFinger(car.gameObject);
        Game.frames(1);
        Assert.Equal(Camera.main.WorldToScreenPoint(car.transform.position).x, ((RectTransform)hand.transform).anchoredPosition.x, 1);

        tutorial.switchToGamepadMode();
        Assert.False(hand.activeSelf);
        Assert.True(gamepad.gameObject.activeSelf);
        tutorial.showText("intro click again");
        Assert.Equal("Press the button again!", text.text);
        gamepad.setStateByString("showPressTrigger");
        var leftImage = ((Component)Game.get(gamepad, "leftGamepad")).GetComponent<Image>();
        Assert.Equal("controllerTrigger", leftImage.sprite.name);
        Input.Set("Alt", true);
        Game.frames(1);
        Input.Set("Alt", false);
        Assert.Equal("controllerTriggerDown", leftImage.sprite.name);

        tutorial.end();
        Game.seconds(2.9f);
        Assert.Equal("Test", SceneManager.GetActiveScene().name);
        Game.seconds(0.2f);
        Assert.Equal("Level select", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void levelTriggersAnswerTheTrainsAndTaps()
    {
        var level = Game.level();
        var reached = new List<Train>();
        int nth = 0, taps = 0;
        var trigger = Game.part(level.root, "Trigger", new Vector3(0, 0, 6), typeof(BoxCollider), typeof(OnTrainTrigger), typeof(OnNthTrigger), typeof(AudioSource), typeof(PlaySoundOnTrain));
        trigger.GetComponent<BoxCollider>().isTrigger = true;
        var counter = Game.wire(trigger.GetComponent<OnNthTrigger>());
        Game.set(counter, "count", 1);
        ((UnityEvent)Game.get(counter, "trigger")).AddListener(() => nth++);
        var onTrain = Game.wire(trigger.GetComponent<OnTrainTrigger>());
        ((TrainEvent)Game.get(onTrain, "onTrigger")).AddListener(reached.Add);
        ((TrainEvent)Game.get(onTrain, "onTrigger")).AddListener(train => counter.countDown());
        var evilBell = Game.part(level.root, "Evil bell", new Vector3(0, 0, 6), typeof(BoxCollider), typeof(AudioSource), typeof(PlaySoundOnTrain));
        evilBell.GetComponent<BoxCollider>().isTrigger = true;
        Game.set(evilBell.GetComponent<PlaySoundOnTrain>(), "onlyEvilTrain", true);
        var button = Game.part(level.root, "Button", new Vector3(-3, 0, 0), typeof(BoxCollider), typeof(InteractionTrigger));
        button.layer = LayerMask.NameToLayer("Interactable");
        button.GetComponent<InteractionTrigger>().onInteract.AddListener(() => taps++);
        var tunnel = Game.part(level.root, "Tunnel", new Vector3(0, 0, 15), typeof(BoxCollider), typeof(HideTrainControl)).GetComponent<BoxCollider>();
        tunnel.isTrigger = true;
        tunnel.size = new Vector3(1, 1, 4);
        var control = Game.part(level.canvas.transform, "Control", Vector3.zero, typeof(RectTransform), typeof(Fade), typeof(FloatingUI)).GetComponent<FloatingUI>();
        control.attachedTo = level.train.gameObject;
        level.train.controlIndicator = control;
        Game.play(level);

        Game.tap(button.transform);
        Assert.Equal(1, taps);
        Game.tap(level.train);
        Game.until(() => reached.Count > 0);
        Assert.Same(level.train, reached[0]);
        Assert.Equal(1, nth);
        Assert.True(trigger.GetComponent<AudioSource>().isPlaying);
        Assert.False(evilBell.GetComponent<AudioSource>().isPlaying);
        Game.until(() => level.train.hideTrainControlsInside == 1);
        Game.seconds(0.6f);
        Assert.Equal(0, control.GetComponent<CanvasGroup>().alpha);
        Game.until(() => level.train.hideTrainControlsInside == 0);
        Game.seconds(0.6f);
        Assert.Equal(1, control.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void levelPropsPlayOnTheirOwn()
    {
        Random.InitState(1);
        GameObject prop(string name, params System.Type[] components) { return Game.part(null, name, Vector3.zero, components); }
        var dynamite = Game.wire(prop("Dynamite", typeof(ParticleSystem), typeof(AudioSource), typeof(Dynamite)).GetComponent<Dynamite>());
        Game.set(dynamite, "fireChance", 100f);
        var catapult = Game.wire(prop("Catapult", typeof(Animator), typeof(Catapult)).GetComponent<Catapult>());
        Game.set(catapult, "fireChance", 100f);
        var dragon = Game.wire(prop("Dragon", typeof(Animator), typeof(ParticleSystem), typeof(Dragon)).GetComponent<Dragon>());
        Game.set(dragon, "fireChance", 0f);
        Game.set(dragon, "roarChance", 0f);
        var bird = prop("Bird");
        var body = Game.part(bird.transform, "Body", Vector3.zero).transform;
        bird.AddComponent<Bird>();
        var eagle = prop("Eagle", typeof(AudioSource), typeof(EagleRoar)).GetComponent<AudioSource>();
        eagle.clip.length = 100;
        var announcer = prop("Announcer", typeof(AudioSource), typeof(Announcer));
        announcer.GetComponent<Announcer>().audioClips = new[] { new AudioClip { name = "Next stop", length = 100 } };
        var smoke = prop("Smoke", typeof(ParticleSystem), typeof(Presimulate));
        var grown = prop("Grown", typeof(SpawnResizer));

        Assert.NotEqual(0, bird.transform.eulerAngles.y);
        dragon.spewFire();
        Game.frames(2);
        Assert.True(dynamite.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(dynamite.GetComponent<AudioSource>().isPlaying);
        Assert.Contains("#" + Animator.StringToHash("Shoot"), catapult.GetComponent<Animator>().triggersSet);
        Assert.Contains("#" + Animator.StringToHash("FIRE!"), dragon.GetComponent<Animator>().triggersSet);
        Assert.True(smoke.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(10, body.localPosition.magnitude, 3);
        dragon.GetComponent<Animator>().Play("Dragon Armature|FireBreath");
        Game.frames(1);
        Assert.True(dragon.GetComponent<ParticleSystem>().isPlaying);
        Assert.False(((AudioSource)Game.get(dragon, "fireSound")).isPlaying);
        Game.seconds(1.6f);
        Assert.True(((AudioSource)Game.get(dragon, "fireSound")).isPlaying);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), grown.transform.localScale);
        Assert.False(grown.GetComponent<SpawnResizer>().enabled);
        Game.frames(40, 1);
        Assert.True(eagle.isPlaying);
        Game.until(() => announcer.GetComponent<AudioSource>().isPlaying, 100000);
    }
}
