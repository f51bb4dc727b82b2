// Shared building code of the tests: a fresh engine state and save folder for each test, the host's
// Data prefab, frames, and serialized fields set as a scene would.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static bool registered;

    /// <summary>Unloads every object, Data included, and points Steam's storage at a new folder.</summary>
    public static void reset(string scene = "Test")
    {
        if (!registered) { Host.registerDataPrefab(); registered = true; }
        Environment.SetEnvironmentVariable("STEAM_STORAGE_DIR", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString()));
        var data = Object.FindObjectOfType<Data>();
        if (data) Object.DestroyImmediate(data.gameObject);
        Time.timeScale = 1;
        load(scene);
    }

    /// <summary>Loads a scene and runs the frame that loads it.</summary>
    public static void load(string scene)
    {
        SceneManager.LoadScene(scene);
        Application.RunFrame();
    }

    public static void frames(int count, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < count; i++) Application.RunFrame(deltaTime);
    }

    public static void seconds(float seconds) { frames(Mathf.CeilToInt(seconds * 60f)); }

    /// <summary>Runs frames until the condition holds; fails after the limit.</summary>
    public static void until(Func<bool> condition, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames && !condition(); i++) Application.RunFrame();
        Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
    }

    public static T set<T>(T target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        return target;
    }

    public static object get(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    /// <summary>A new Data as the next start of the game makes it, reading the save back.</summary>
    public static Data restart()
    {
        Object.DestroyImmediate(Data.data().gameObject);
        return Data.data();
    }

    #region Issue 3
    public sealed class LevelScene
    {
        public Transform root;
        public LevelController controller;
        public GameCanvas canvas;
        public Train train;
        public Wagon wagon;
        public Station station;
        public TrackPiece[] pieces;
    }

    static GameObject person, coin, explosion;

    /// <summary>
    /// The scene of grasslands level 1, built inactive for a test to add to before <see cref="play"/>: tracks of
    /// 4 units along z from 0, a stopped train with a wagon heading +z from z 3.5, a station of type 1 spawning
    /// no one beside z 10, a LevelController with its GameCanvas, a main camera looking down, an EventSystem.
    /// </summary>
    public static LevelScene level(int pieces = 6, int timeLimit = 30)
    {
        Wagon.crashParent = null;
        if (!person)
        {
            person = part(Host.assets(), "Person", Vector3.zero, typeof(MeshRenderer), typeof(Person));
            person.GetComponent<MeshRenderer>().sharedMaterials = materials("Person");
            person.GetComponent<Person>().materials = materials("Red", "Green", "Blue", "Yellow");
            coin = part(Host.assets(), "Coin", Vector3.zero);
            explosion = part(Host.assets(), "Explosion", Vector3.zero);
        }
        var scene = new LevelScene { root = new GameObject("Level").transform, pieces = new TrackPiece[pieces] };
        scene.root.gameObject.SetActive(false);
        for (int i = 0; i < pieces; i++) scene.pieces[i] = track(scene.root, new Vector3(0, 0, 4 * i + 2), Quaternion.identity);
        scene.train = vehicle<Train>(scene.root, "Train", new Vector3(0, 0, 6));
        scene.train.wagon = scene.wagon = vehicle<Wagon>(scene.root, "Wagon", new Vector3(0, 0, 5));
        scene.station = station(scene.root, 10, 1);
        var camera = add<Camera>(wire(add<DropIn3D>(scene.root, "Camera pivot", new Vector3(0, 20, 0))).transform, "Main Camera", Vector3.zero, typeof(InputHandler), typeof(CameraHandler));
        camera.tag = "MainCamera";
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        camera.orthographic = true;
        camera.GetComponent<InputHandler>().layer = 1 << LayerMask.NameToLayer("Interactable");
        part(scene.root, "EventSystem", Vector3.zero, typeof(UnityEngine.EventSystems.EventSystem));
        scene.canvas = canvas(scene.root);
        scene.controller = add<LevelController>(scene.root, "Level Controller", Vector3.zero);
        set(scene.controller, "ui", scene.canvas);
        set(scene.controller, "levelId", new LevelId(WorldId.grasslandsWorld, 1));
        set(scene.controller, "timeLimit", timeLimit);
        set(scene.controller, "passengerGoal", 3);
        return scene;
    }

    /// <summary>Loads the scene: its objects wake, the controller finds what it holds, the first frame runs.</summary>
    public static void play(LevelScene scene)
    {
        scene.root.gameObject.SetActive(true);
        scene.controller.findStationsCarsAndTrains();
        frames(1);
    }

    /// <summary>A new object under the parent, its components awake if the parent is active, its sound with a clip.</summary>
    public static GameObject part(Transform parent, string name, Vector3 position, params Type[] components)
    {
        var part = new GameObject(name);
        part.transform.SetParent(parent, false);
        part.transform.localPosition = position;
        foreach (var component in components) part.AddComponent(component);
        var audio = part.GetComponent<AudioSource>();
        if (audio) { audio.clip = new AudioClip { name = name, length = 1 }; audio.playOnAwake = false; }
        return part;
    }

    public static T add<T>(Transform parent, string name, Vector3 position, params Type[] components) where T : Component
    {
        return part(parent, name, position, components).AddComponent<T>();
    }

    /// <summary>A trigger box of the size with the components.</summary>
    public static T trigger<T>(Transform parent, string name, Vector3 position, Vector3 size, params Type[] components) where T : Component
    {
        var box = add<BoxCollider>(parent, name, position, components);
        box.isTrigger = true;
        box.size = size;
        return box.GetComponent<T>() ?? box.gameObject.AddComponent<T>();
    }

    public static Material[] materials(params string[] names)
    {
        return Array.ConvertAll(names, name => new Material(Shader.Find("Standard")) { name = name });
    }

    /// <summary>A "Track straight x1" of 4 units: "Start" and "End" connectors, track points "Cube 01" and "Cube 02".</summary>
    public static TrackPiece track(Transform parent, Vector3 position, Quaternion rotation)
    {
        var piece = part(parent, "Track straight x1", position);
        piece.tag = "Rail";
        piece.transform.rotation = rotation;
        for (int end = 0; end < 2; end++)
        {
            var connector = add<TrackConnector>(piece.transform, end == 0 ? "Start" : "End", new Vector3(0, 0, end * 4 - 2), typeof(BoxCollider)).transform;
            connector.gameObject.layer = LayerMask.NameToLayer("TrackConnectors");
            connector.localScale = Vector3.one * 0.2f;
            connector.localRotation = Quaternion.Euler(0, 180 - end * 180, 0);
            add<TrackPoint>(piece.transform, "Cube 0" + (end + 1), new Vector3(0, 0, end * 3 - 1.5f));
        }
        return piece.AddComponent<TrackPiece>();
    }

    /// <summary>A train, wagon or car of length 1: a trigger box, two seats, a mesh with its horn, a tap target.</summary>
    public static T vehicle<T>(Transform parent, string name, Vector3 position) where T : Wagon
    {
        var vehicle = trigger<T>(parent, name, position, Vector3.one * 0.8f, typeof(AudioSource));
        vehicle.length = 1;
        vehicle.seats = new System.Collections.Generic.List<GameObject> { part(vehicle.transform, "Seat", Vector3.zero, typeof(MeshRenderer)), part(vehicle.transform, "Seat", Vector3.zero, typeof(MeshRenderer)) };
        vehicle.brakeParticles = new ParticleSystem[0];
        vehicle.brakeLights = new GameObject[0];
        vehicle.materials = new Material[0];
        vehicle.meshes = part(vehicle.transform, "Meshes", Vector3.zero);
        vehicle.mesh = part(vehicle.meshes.transform, "Mesh", Vector3.zero, typeof(MeshRenderer), typeof(AudioSource), typeof(BoxCollider));
        vehicle.mesh.GetComponent<BoxCollider>().enabled = false;
        vehicle.explosionObject = explosion;
        add<WagonInteract>(vehicle.transform, "Tap", Vector3.zero, typeof(BoxCollider)).gameObject.layer = LayerMask.NameToLayer("Interactable");
        if (vehicle is Train) typeof(Train).GetField("startEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vehicle, new TrainEvent());
        return vehicle;
    }

    /// <summary>A station beside the track at z, with its "At station cube" on the track.</summary>
    public static Station station(Transform parent, float z, int type, params int[] generates)
    {
        var station = add<Station>(parent, "Station", new Vector3(2, 0, z), typeof(AudioSource));
        trigger<Transform>(station.transform, "At station cube", new Vector3(-2, 0, 0), Vector3.one * 0.5f).tag = "At station cube";
        station.platforms = new[] { part(station.transform, "Platform", Vector3.zero).transform };
        station.stationMesh = part(station.transform, "Mesh", Vector3.zero, typeof(MeshRenderer));
        station.stationMesh.GetComponent<MeshRenderer>().sharedMaterials = materials("Variable");
        station.materials = materials("Red", "Green", "Blue", "Yellow");
        station.personPrefab = person;
        station.coinPrefab = coin;
        station.type = type;
        foreach (int generated in generates) set(station, "generateType" + generated, true);
        return station;
    }

    /// <summary>A "Road straight" whose "Left" lane has points one unit apart along z; returns the lane.</summary>
    public static Transform road(Transform parent, Vector3 position, int points)
    {
        var road = part(parent, "Road straight", position);
        road.tag = "Road";
        var lane = part(road.transform, "Left", Vector3.zero).transform;
        for (int i = 1; i <= points; i++) add<TrackPoint>(lane, "Cube " + i.ToString("00"), new Vector3(0, 0, i - 1));
        return lane;
    }

    public static Car car(Transform parent, string name, Vector3 position, float speed)
    {
        var car = vehicle<Car>(parent, name, position);
        car.roadSide = "left";
        car.stopped = false;
        car.speed = speed;
        return car;
    }

    /// <summary>The HUD wired as its prefab is, the screens hidden, the clocks and the hat able to pop.</summary>
    static GameCanvas canvas(Transform parent)
    {
        var canvas = add<GameCanvas>(parent, "GameCanvas", Vector3.zero, typeof(Canvas));
        var stats = wire(add<StatsPanel>(canvas.transform, "stats", Vector3.zero));
        var clock = (ClockParent)get(stats, "clock");
        foreach (var hand in new[] { clock.greenClock, clock.yellowClock, clock.redClock }) wire(hand.gameObject.AddComponent<Pop>());
        set(canvas, "stats", stats);
        set(canvas, "clock", clock);
        var win = add<GameWinScreen>(canvas.transform, "winScreen", Vector3.zero);
        set(win, "hatImage", wire(add<Pop>(win.transform, "hatImage", Vector3.zero, typeof(UnityEngine.UI.Image), typeof(AudioSource))).GetComponent<UnityEngine.UI.Image>());
        set(canvas, "winScreen", wire(win));
        wire(canvas);
        ((Component)get(get(canvas, "introScreen"), "darkener")).gameObject.AddComponent<UnityEngine.UI.Image>();
        foreach (var screen in new[] { "introScreen", "pauseScreen", "gameOverScreen", "winScreen" }) ((Component)get(canvas, screen)).gameObject.SetActive(false);
        return canvas;
    }

    /// <summary>
    /// Fills a game component's unset serialized fields as its prefab would: events, curves, named clips and
    /// sprites; for the first field of a component type the one beside it, else a new child, itself wired.
    /// </summary>
    public static T wire<T>(T component) where T : Component
    {
        var seen = new System.Collections.Generic.HashSet<Type>();
        for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                Type kind = field.FieldType;
                if (field.GetValue(component) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false))) continue;
                object value = null;
                if (kind == typeof(GameObject)) value = part(component.transform, field.Name, Vector3.zero);
                else if (typeof(Component).IsAssignableFrom(kind))
                {
                    value = seen.Add(kind) ? component.GetComponent(kind) : null;
                    if (value == null) value = part(component.transform, field.Name, Vector3.zero, kind).GetComponent(kind);
                    if (kind.Assembly == typeof(Wagon).Assembly) wire((Component)value);
                }
                else if (kind == typeof(AnimationCurve)) value = AnimationCurve.Linear(0, 0, 1, 1);
                else if (kind == typeof(AudioClip)) value = new AudioClip { name = field.Name };
                else if (kind == typeof(Sprite)) value = new Sprite { name = field.Name };
                else if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(kind)) value = Activator.CreateInstance(kind);
                if (value != null) field.SetValue(component, value);
            }
        return component;
    }

    /// <summary>A tap as the player makes it: press and release over the object.</summary>
    public static void tap(Component target)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
        Input.Set(0, true);
        frames(1);
        Input.Set(0, false);
        frames(1);
    }

    /// <summary>The text that a NumberLabel field of the component shows.</summary>
    public static string shown(object component, string label)
    {
        return ((UnityEngine.UI.Text)get(get(component, label), "text")).text;
    }
    #endregion
}
