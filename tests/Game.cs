// Shared building code of the tests: a fresh engine state and save folder for each test, the host's
// Data prefab, frames, and serialized fields set as a scene would.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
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

    #region Issue 6
    static readonly AnimationCurve line = AnimationCurve.Linear(0, 0, 1, 1);

    public static T get<T>(object target, string field) { return (T)get(target, field); }

    /// <summary>Sets serialized fields given as name, value, name, value...</summary>
    static void setAll(object target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2) set(target, (string)fields[i], fields[i + 1]);
    }

    static GameObject child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A new object with the component; an inactive one runs no Awake until it is shown.</summary>
    public static T part<T>(string name, bool active = true, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>A NumberLabel (with its Text) on the object of a T.</summary>
    static T label<T>(string name, bool active) where T : Component
    {
        var component = part<T>(name, false);
        set(component.GetComponent<NumberLabel>(), "text", component.GetComponent<UnityEngine.UI.Text>());
        component.gameObject.SetActive(active);
        return component;
    }

    /// <summary>Two skins under a wagon or its meshes, the first one shown as in the prefab.</summary>
    public static void skins(Transform parent)
    {
        child("Skin 0", parent);
        child("Skin 1", parent).SetActive(false);
    }

    /// <summary>The "EventSystem" and the main camera (InputHandler picking the Interactable layer,
    /// CameraHandler, OutlineEffect) looking down from a pivot that HQIntroCamera pans.</summary>
    static Camera camera()
    {
        part<UnityEngine.EventSystems.EventSystem>("EventSystem");
        var pivot = part<HQIntroCamera>("Camera pivot").transform;
        pivot.position = new Vector3(0, 20, 0);
        var camera = part<Camera>("Main Camera", false, pivot);
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.orthographicSize = 10;
        camera.transform.localRotation = Quaternion.Euler(90, 0, 0);
        camera.gameObject.AddComponent<InputHandler>().layer = 1 << LayerMask.NameToLayer("Interactable");
        var handler = camera.gameObject.AddComponent<CameraHandler>();
        handler.constrainToBounds = handler.resetAfterFollow = false;
        camera.gameObject.AddComponent<OutlineEffect>();
        camera.gameObject.SetActive(true);
        return camera;
    }

    /// <summary>Adds a locked train, "evil", that is never a random pick, to Data's catalogue.</summary>
    public static TrainsController addEvilTrain()
    {
        var trains = Data.data().trainsController;
        var all = trains.trains;
        Array.Resize(ref all, all.Length + 1);
        all[all.Length - 1] = new TrainInfo { title = "Evil", index = 2, id = "evil", country = "uk", year = "1999", available = true };
        trains.trains = all;
        return trains;
    }

    /// <summary>The "New depot" scene: a track every 4 units for each train id, with its doors, a
    /// Selectable and its DepotTrain (horn, a collider with PickTrain); the train info panel, the fade.</summary>
    public static DepotController depot(params string[] ids)
    {
        var camera = Game.camera();
        var tracks = new DepotTrack[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            var track = tracks[i] = part<DepotTrack>("Track " + i);
            track.transform.position = new Vector3(i * 4, 0, 0);
            track.gameObject.AddComponent<UnityEngine.UI.Selectable>();
            var info = Data.data().trainsController.trainById(ids[i]);
            var train = track.train = part<DepotTrain>("Train", true, track.transform);
            train.id = info.id; train.title = info.title; train.country = info.country; train.year = info.year;
            train.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "horn", length = 1 };
            setAll(train.GetComponent<TrainSelect>(), "curve", line, "size", 0.2f, "duration", 0.3f);
            setAll(train.GetComponent<TrainAppear>(), "curve", line, "inverseCurve", line);
            train.GetComponent<TrainAppear>().distance = 2;
            train.GetComponent<TrainAppear>().duration = 0.5f;
            var pick = part<PickTrain>("Pick", true, train.transform).gameObject;
            pick.layer = LayerMask.NameToLayer("Interactable");
            pick.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            setAll(track, "closedDoor", child("Closed door", track.transform), "openDoor", child("Open door", track.transform));
        }
        var panel = part<DepotTrainInfo>("Train info", false);
        setAll(panel.gameObject.AddComponent<Pop>(), "curve", line, "onPop", new UnityEngine.Events.UnityEvent());
        setAll(panel, "title", part<UnityEngine.UI.Text>("Title", true, panel.transform), "country", part<UnityEngine.UI.Text>("Country", true, panel.transform),
            "year", part<UnityEngine.UI.Text>("Year", true, panel.transform), "countryFlag", part<UnityEngine.UI.Image>("Flag", true, panel.transform));
        var fade = part<Fade>("Fade", false);
        fade.GetComponent<CanvasGroup>().alpha = 0;
        var depot = part<DepotController>("Depot");
        setAll(depot, "tracks", tracks, "trainInfo", panel, "fadeout", fade, "trainsController", Data.data().trainsController,
            "selectionEffect", camera.GetComponent<OutlineEffect>(), "cameraAnimation", camera.transform.parent.GetComponent<HQIntroCamera>());
        return depot;
    }

    /// <summary>The "Gift" scene: the gift, its open button, the flash, sounds, a hidden train of two
    /// wagons (TrainSkin), its name, the coins, the counting label, the coins wagon, the coins label.</summary>
    public static GiftSceneControl gift()
    {
        camera();
        var train = part<ConstantForce>("Train", false);
        train.enabled = false;
        var wagons = new TrainSkin[2];
        for (int i = 0; i < wagons.Length; i++)
        {
            wagons[i] = part<TrainSkin>("Wagon " + i, true, train.transform);
            wagons[i].gameObject.AddComponent<Animator>();
            skins(wagons[i].transform);
        }
        var coinsWagon = part<ConstantForce>("Coins wagon");
        coinsWagon.enabled = false;
        coinsWagon.gameObject.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        var count = label<GiftCoinsLabel>("Count", false);
        count.countTo = 1000;
        set(count, "countCurve", line);
        var coins = new GameObject("Coins");
        coins.SetActive(false);
        var gift = part<GiftSceneControl>("Gift scene");
        gift.gameObject.AddComponent<AudioSource>();
        setAll(gift, "trainsController", Data.data().trainsController, "gift", part<Animator>("Gift"), "openButton", part<Pop>("Open", false),
            "flash", part<Fade>("Flash", false), "giftOpenSound", part<AudioSource>("Open sound"), "wagons", wagons, "train", train.gameObject,
            "trainName", part<UnityEngine.UI.Text>("Train name", false), "coins", coins, "countLabel", count.gameObject,
            "coinsWagon", coinsWagon.gameObject, "coinsLabel", label<NumberLabel>("Coins label", true), "background", part<GiftSceneBackground>("Background"),
            "drums", part<AudioSource>("Drums"), "winMusic", part<AudioSource>("Win music"), "changeScene", part<ChangeScene>("Change scene"));
        return gift;
    }

    /// <summary>A mouse press and release over the object, as InputHandler reads a tap.</summary>
    public static void tap(Transform target)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(target.position);
        Input.Set(0, true);
        frames(1);
        Input.Set(0, false);
        frames(1);
    }
    #endregion

    #region Issue 4

    /// <summary>Stands in for the event wiring that a prefab's copies carry: runs on each copy's Awake.</summary>
    public sealed class Wiring : MonoBehaviour
    {
        public Action<GameObject> wire;
        void Awake() { wire(gameObject); }
    }

    /// <summary>
    /// Loads "Level select" and builds the objects that scene holds, as its serialized fields and events
    /// wire them: the main camera looking down on the worlds (CameraHandler, InputHandler, OutlineEffect,
    /// DarkenBackgroundEffect), an "EventSystem", DropInWorlds with a CampaignWorld for tutorial,
    /// grasslands, winter, rocket and moon (a LevelSelectCube for each level of the catalogue, paths from
    /// the entrance and between levels, a chest, a trophy), the rocket trophies, LevelsPanel2 and
    /// RegionUnlockPanel under a Canvas, and LevelSelectController. The tutorial chest gives the first bundle.
    /// </summary>
    public static LevelSelectController levelSelect()
    {
        load("Level select");
        var scene = new GameObject("Level select").transform;
        scene.gameObject.SetActive(false);
        add<EventSystem>(scene, "EventSystem");
        var pivot = add<Transform>(scene, "Camera pivot");
        pivot.position = new Vector3(0, 50, 0);
        pivot.rotation = Quaternion.Euler(90, 0, 0);
        var camera = add<CameraHandler>(pivot, "Main Camera", typeof(Camera), typeof(InputHandler), typeof(OutlineEffect), typeof(DarkenBackgroundEffect));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographic = true;
        camera.GetComponent<Camera>().orthographicSize = 40;
        camera.GetComponent<InputHandler>().layer = ~0;
        camera.disableInteractionOnFollow = camera.constrainToBounds = false;

        var canvas = add<Canvas>(scene, "Canvas", typeof(RectTransform));
        var panel = add<LevelsPanel2>(canvas, "Levels");
        var button = add<LevelButton>(panel, "Level button", typeof(FloatingUI), typeof(Wiring));
        var hat = add<LevelButtonHat>(button, "Hat", typeof(Image));
        var hats = ScriptableObject.CreateInstance<HatTheme>();
        hats.hat1 = new Sprite { name = "hat1" }; hats.hat2 = new Sprite { name = "hat2" }; hats.hat3 = new Sprite { name = "hat3" };
        set(set(set(button, "hatButton", hat), "hatImage", hat.GetComponent<Image>()), "hatTheme", hats);
        set(set(panel, "levelButtonPrefab", button), "pathDotPrefab", add<FloatingUI>(panel, "Path dot", typeof(Pop)));
        var regionPanel = add<RegionUnlockPanel>(canvas, "Region unlock");
        var region = add<RegionUnlockButton>(regionPanel, "Button", typeof(FloatingUI));
        set(regionPanel, "button", region);

        var firework = add<Transform>(scene, "Firework").gameObject;
        firework.SetActive(false);
        var bundle = ScriptableObject.CreateInstance<LevelEditor.PieceBundle>();
        bundle.id = "tutorial";
        bundle.pieceCount = 12;
        bundle.largeIslandSprite = new Sprite();
        bundle.examplePieces = new LevelEditor.Piece[0];
        var dropIn = add<DropInWorlds>(scene, "Worlds");
        var worlds = new[] { WorldId.tutorialWorld, WorldId.grasslandsWorld, WorldId.winterWorld, WorldId.rocketWorld, WorldId.moonWorld }.Select((id, i) =>
        {
            var world = add<CampaignWorld>(dropIn, "World " + id.id, typeof(BoxCollider), typeof(GreyifyAnimation));
            world.transform.position = new Vector3(20 * i - 40, 0, 0);
            world.GetComponent<BoxCollider>().size = new Vector3(10, 1, 10);
            var cubes = Data.data().worldController.levels.Where(l => l.worldId == id).Select((l, n) =>
            {
                var cube = add<LevelSelectCube>(world, "Level", typeof(MeshRenderer));
                cube.transform.localPosition = new Vector3(2 * n, 1, 0);
                return set(cube, "levelId", l.levelId);
            }).ToArray();
            var paths = cubes.Select((c, n) =>
            {
                var path = add<LevelSelectPath>(world, "Path");
                path.levelFrom = n;
                path.levelTo = n + 1;
                path.points = new[] { add<LevelSelectPathPoint>(path, "Point", typeof(MeshRenderer)), add<LevelSelectPathPoint>(path, "Point", typeof(MeshRenderer)) };
                return path;
            }).ToArray();
            var chest = add<LevelSelectChest>(world, "Chest", typeof(BoxCollider));
            chest.transform.localPosition = new Vector3(3, 2, 0);
            set(set(set(set(set(world, "worldId", id), "levels", cubes), "paths", paths), "chest", chest), "fireworksPrefabs", new[] { firework });
            if (id == WorldId.tutorialWorld) world.unlocksPieceBundle = bundle;
            if (id == WorldId.rocketWorld)
            {
                var rocket = add<RocketLiftoff>(world, "Rocket");
                set(set(world.gameObject.AddComponent<RocketWorld>(), "liftoff", rocket), "rocket", rocket.gameObject);
            }
            return world;
        }).ToArray();
        set(dropIn, "worlds", worlds);

        var trophies = add<LevelSelectTrophies>(scene, "Rocket trophies");
        foreach (var name in new[] { "rainbowRailTrophy", "skyscraberTrophy", "treeTrophy", "siloTrophy", "harvestTrophy" })
        {
            var trophy = add<FastSpin>(trophies, name, typeof(MeshRenderer));
            add<Transform>(trophy, "Shine").gameObject.SetActive(false);
            set(trophies, name, trophy);
        }

        var controller = add<LevelSelectController>(scene, "Controller");
        set(set(set(set(controller, "worldsDropInAnimation", dropIn), "cameraHandler", camera), "inputHandler", camera.GetComponent<InputHandler>()), "levelsPanel", panel);
        set(set(set(controller, "regionUnlockPanel", regionPanel), "rocketTrophies", trophies), "firstBundle", bundle);
        foreach (var behaviour in scene.GetComponentsInChildren<MonoBehaviour>(true)) wire(behaviour);

        button.GetComponent<Wiring>().wire = copy =>
        {
            var level = copy.GetComponent<LevelButton>();
            level.onEnter.AddListener(panel.didEnterLevel);
            level.onOpen.AddListener(panel.didOpenLevel);
            level.onHatUpgrade.AddListener(panel.showHatUpgradeStars);
            level.GetComponentInChildren<LevelEnterButton>(true).button.onClick.AddListener(level.selectLevel);
        };
        panel.onEnterLevel.AddListener(controller.enterLevel);
        region.GetComponentInChildren<Button>(true).onClick.AddListener(region.buttonClicked);
        region.onClick.AddListener(controller.unlockSelectedWorld);
        var changeScene = (ChangeScene)get(controller, "changeScene");
        ((Component)get(controller, "buildButton")).GetComponentInChildren<Button>(true).onClick.AddListener(() => changeScene.goToEditor(false));
        foreach (var world in worlds)
        {
            world.onSelect.AddListener(controller.interactWorld);
            world.GetComponentInChildren<LevelSelectChest>(true).onBeginUnlock.AddListener(controller.beginChestUnlock);
            world.GetComponentInChildren<LevelSelectChest>(true).onUnlock.AddListener(controller.editorPiecesUnlocked);
        }
        foreach (var hidden in new[] { "Controller/ui/worldCompleteScreen", "Controller/ui/freeGiftScreen", "Controller/newPiecesUnlockedScreen", "Canvas/Region unlock/Button" })
            scene.Find(hidden).gameObject.SetActive(false);
        scene.gameObject.SetActive(true);
        return controller;
    }

    public static CampaignWorld world(WorldId id)
    {
        return Object.FindObjectOfType<DropInWorlds>().getWorldForWorldId(id);
    }

    /// <summary>Clicks the middle of an object on the map: the mouse goes down and up over it.</summary>
    public static void click(Component target)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
        Input.Set(0, true);
        frames(1);
        Input.Set(0, false);
        frames(1);
    }

    /// <summary>Clicks a UI button as the EventSystem does.</summary>
    public static void press(Component holder, string path = null)
    {
        (path == null ? holder.transform : holder.transform.Find(path)).GetComponentInChildren<Button>(true).OnPointerClick(new PointerEventData(EventSystem.current));
    }

    public static T find<T>(Component holder, string path)
    {
        return holder.transform.Find(path).GetComponent<T>();
    }

    public static T add<T>(Component parent, string name, params Type[] others) where T : Component
    {
        var go = child(parent, name);
        foreach (var type in others) go.AddComponent(type);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static GameObject child(Component parent, string name)
    {
        var go = parent.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static Component added(GameObject go, Type type, int depth)
    {
        var component = go.AddComponent(type);
        foreach (var behaviour in go.GetComponents<MonoBehaviour>()) wire(behaviour, depth);
        return component;
    }

    /// <summary>
    /// Gives each unset serialized field of a game behaviour what its scene or prefab holds: a component
    /// of its own object that no other field holds, or else of a new child named after the field (wired in
    /// turn); a child object; an asset named after the field; a linear curve; an event; an empty array.
    /// Public GameObject fields, targets set while playing, stay empty.
    /// </summary>
    public static Component wire(Component component, int depth = 3)
    {
        var taken = new System.Collections.Generic.List<object>();
        for (var type = component.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                Type t = field.FieldType;
                object value = field.GetValue(component);
                bool serialized = field.IsDefined(typeof(SerializeField), false);
                if (value != null && !(value is AnimationCurve && ((AnimationCurve)value).length == 0) || field.IsNotSerialized || !serialized && !field.IsPublic) { taken.Add(value); continue; }
                var own = typeof(Component).IsAssignableFrom(t) ? component.GetComponent(t) : null;
                if (t == typeof(GameObject)) value = serialized ? child(component, field.Name) : null;
                else if (own != null && !taken.Contains(own)) value = own;
                else if (typeof(Component).IsAssignableFrom(t)) value = depth == 0 || t.IsAbstract ? null : added(child(component, field.Name), t, depth - 1);
                else if (t == typeof(Material)) value = new Material((Shader)null) { name = field.Name };
                else if (t == typeof(AnimationCurve)) value = AnimationCurve.Linear(0, 0, 1, 1);
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = Activator.CreateInstance(t);
                    if (value is Object asset) asset.name = field.Name;
                }
                field.SetValue(component, value);
                taken.Add(value);
            }
        return component;
    }

    #endregion
}
