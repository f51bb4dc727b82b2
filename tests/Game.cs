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
using LevelEditor;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the scenes the tests drive out of code instead of scene files. The builders create
/// objects, add components and fill private serialized fields by reflection, as a scene or prefab
/// would. They keep roots inactive until everything is set, so Awake and OnEnable see a finished
/// scene. reset starts each test with a fresh save folder and Data, and frames, until, click and
/// tap advance the engine through Application.RunFrame. wire fills whatever a builder leaves unset,
/// recursing into new children.
/// </summary>
public static class Game
{
    /// <summary>
    /// The Data prefab is registered once per process; later resets reuse that registration.
    /// </summary>
    static bool registered;

    /// <summary>Unloads every object, Data included, and points Steam's storage at a new folder.</summary>
    public static void reset(string scene = "Test")
    {
        if (!registered) { Host.registerDataPrefab(); registered = true; }
        // Each reset gets a new GUID-named folder, so saves one test writes are never read back by
        // another.
        Environment.SetEnvironmentVariable("STEAM_STORAGE_DIR", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString()));
        var data = Object.FindObjectOfType<Data>();
        // Destroyed at once, not at frame end, so the next Data.data() call builds a new Data that
        // reads the new, empty folder.
        if (data) Object.DestroyImmediate(data.gameObject);
        // A test that paused or sped up time would otherwise leave that scale to the next test.
        Time.timeScale = 1;
        load(scene);
    }

    /// <summary>Loads a scene and runs the frame that loads it.</summary>
    public static void load(string scene)
    {
        SceneManager.LoadScene(scene);
        // The scene switch happens inside a frame, so without this frame the old scene's objects
        // would still be alive when the caller goes on.
        Application.RunFrame();
    }

    public static void frames(int count, float deltaTime = 1f / 60f)
    {
        // Each frame advances the given delta, e.g. frames(3) with the default moves the clock by
        // 0.05 s.
        for (int i = 0; i < count; i++) Application.RunFrame(deltaTime);
    }

    /// <summary>
    /// Rounds up at 60 frames a second, so at least the asked time passes: seconds(0.5f) runs 30
    /// frames, seconds(0.01f) runs one.
    /// </summary>
    public static void seconds(float seconds) { frames(Mathf.CeilToInt(seconds * 60f)); }

    /// <summary>Runs frames until the condition holds; fails after the limit.</summary>
    public static void until(Func<bool> condition, int maxFrames = 3000)
    {
        // The condition is checked before every frame, so a condition already true runs no frame,
        // and at most maxFrames frames run.
        for (int i = 0; i < maxFrames && !condition(); i++) Application.RunFrame();
        // The condition is evaluated once more for the assertion, so it must give the same answer
        // when read twice.
        Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
    }

    public static T set<T>(T target, string field, object value)
    {
        // GetField sees the runtime type's own fields and public inherited ones, not private
        // fields of base classes; a field it cannot find gives null and a NullReferenceException.
        // Returning the target lets calls chain, as in set(set(x, "a", 1), "b", 2).
        target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        return target;
    }

    public static object get(object target, string field)
    {
        // Same lookup as set, with the same limits on inherited private fields.
        return target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    /// <summary>A new Data as the next start of the game makes it, reading the save back.</summary>
    public static Data restart()
    {
        // The old Data is destroyed at once, so the next Data.data() call makes a new one that
        // loads what the old one saved.
        Object.DestroyImmediate(Data.data().gameObject);
        return Data.data();
    }

    #region Issue 6
    /// <summary>
    /// One curve object is shared by every component the issue 6 builders give it.
    /// </summary>
    static readonly AnimationCurve linear = AnimationCurve.Linear(0, 0, 1, 1);

    /// <summary>
    /// Throws InvalidCastException when the field holds another type.
    /// </summary>
    public static T get<T>(object target, string field) { return (T)get(target, field); }

    /// <summary>Sets serialized fields given as name, value, name, value...</summary>
    static void setAll(object target, params object[] fields)
    {
        // Reads the array two at a time, e.g. ("a", 1, "b", 2) sets a to 1 and then b to 2; an odd
        // count fails on the last name.
        for (int i = 0; i < fields.Length; i += 2) set(target, (string)fields[i], fields[i + 1]);
    }

    /// <summary>A new object with the component; an inactive one runs no Awake until it is shown.</summary>
    public static T part<T>(string name, bool active = true, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        // Activity is set before AddComponent, so an inactive object's component waits for
        // SetActive(true) to wake.
        go.SetActive(active);
        // SetParent with false keeps the local position, so the new object sits at the parent's
        // origin.
        if (parent) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>A NumberLabel (with its Text) on the object of a T.</summary>
    static T label<T>(string name, bool active) where T : Component
    {
        // Created inactive so the label only wakes once its text field is set below.
        var component = part<T>(name, false);
        set(component.GetComponent<NumberLabel>(), "text", component.GetComponent<UnityEngine.UI.Text>());
        // Waking happens here, after the text field is filled, when active is true.
        component.gameObject.SetActive(active);
        return component;
    }

    /// <summary>Two skins under a wagon or its meshes, the first one shown as in the prefab.</summary>
    public static void skins(Transform parent)
    {
        child(parent, "Skin 0");
        // Only the first skin shows, matching the prefab's starting look.
        child(parent, "Skin 1").SetActive(false);
    }

    /// <summary>The "EventSystem" and the main camera (InputHandler picking the Interactable layer,
    /// CameraHandler, OutlineEffect) looking down from a pivot that HQIntroCamera pans.</summary>
    static Camera camera()
    {
        part<UnityEngine.EventSystems.EventSystem>("EventSystem");
        var pivot = part<HQIntroCamera>("Camera pivot").transform;
        pivot.position = new Vector3(0, 20, 0);
        // The camera stays inactive until all its components and settings are in place, then wakes
        // in one step.
        var camera = part<Camera>("Main Camera", false, pivot);
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.orthographicSize = 10;
        // A 90 degree turn about x points the camera straight down from the pivot 20 units up.
        camera.transform.localRotation = Quaternion.Euler(90, 0, 0);
        // A mask holding only the Interactable layer, the layer the depot's Pick colliders are put
        // on.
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
        // Array.Resize makes a new, longer array, so the catalogue only holds the new train once
        // the array is assigned back.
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
            // Tracks run 4 units apart along x, e.g. three ids put them at x 0, 4 and 8.
            track.transform.position = new Vector3(i * 4, 0, 0);
            track.gameObject.AddComponent<UnityEngine.UI.Selectable>();
            // Each track shows the catalogue's details for its id; an id not in the catalogue
            // fails here or when its fields are read.
            var info = Data.data().trainsController.trainById(ids[i]);
            var train = track.train = part<DepotTrain>("Train", true, track.transform);
            train.id = info.id; train.title = info.title; train.country = info.country; train.year = info.year;
            train.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "horn", length = 1 };
            // TrainSelect and TrainAppear are fetched, not added, so they must already be on the
            // train's object when DepotTrain is added.
            setAll(train.GetComponent<TrainSelect>(), "curve", linear, "size", 0.2f, "duration", 0.3f);
            setAll(train.GetComponent<TrainAppear>(), "curve", linear, "inverseCurve", linear);
            train.GetComponent<TrainAppear>().distance = 2;
            train.GetComponent<TrainAppear>().duration = 0.5f;
            var pick = part<PickTrain>("Pick", true, train.transform).gameObject;
            pick.layer = LayerMask.NameToLayer("Interactable");
            // A 2 unit box on the Interactable layer gives the camera's InputHandler something to
            // hit over each train.
            pick.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            setAll(track, "closedDoor", child(track, "Closed door"), "openDoor", child(track, "Open door"));
        }
        var panel = part<DepotTrainInfo>("Train info", false);
        // onPop gets an empty event so listeners can be added to it.
        setAll(panel.gameObject.AddComponent<Pop>(), "curve", linear, "onPop", new UnityEngine.Events.UnityEvent());
        setAll(panel, "title", part<UnityEngine.UI.Text>("Title", true, panel.transform), "country", part<UnityEngine.UI.Text>("Country", true, panel.transform),
            "year", part<UnityEngine.UI.Text>("Year", true, panel.transform), "countryFlag", part<UnityEngine.UI.Image>("Flag", true, panel.transform));
        var fade = part<Fade>("Fade", false);
        // The fade starts hidden and fully transparent; its CanvasGroup must already be on the
        // object, since it is fetched rather than added.
        fade.GetComponent<CanvasGroup>().alpha = 0;
        var depot = part<DepotController>("Depot");
        // The depot is the last object made, so its fields can point to everything built above.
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
        // The train's push is off until something enables it.
        train.enabled = false;
        var wagons = new TrainSkin[2];
        for (int i = 0; i < wagons.Length; i++)
        {
            wagons[i] = part<TrainSkin>("Wagon " + i, true, train.transform);
            // Each wagon gets an Animator, then the two skins under it.
            wagons[i].gameObject.AddComponent<Animator>();
            skins(wagons[i].transform);
        }
        var coinsWagon = part<ConstantForce>("Coins wagon");
        coinsWagon.enabled = false;
        // The coins wagon can only move in x and y and cannot turn.
        coinsWagon.gameObject.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        var count = label<GiftCoinsLabel>("Count", false);
        // The label counts up to 1000 along the shared linear curve.
        count.countTo = 1000;
        set(count, "countCurve", linear);
        var coins = new GameObject("Coins");
        // The coins stay hidden until the scene shows them.
        coins.SetActive(false);
        var gift = part<GiftSceneControl>("Gift scene");
        gift.gameObject.AddComponent<AudioSource>();
        // Every object the gift scene reads is made inline, most of them inactive so they wake
        // only when the scene shows them.
        setAll(gift, "trainsController", Data.data().trainsController, "gift", part<Animator>("Gift"), "openButton", part<Pop>("Open", false),
            "flash", part<Fade>("Flash", false), "giftOpenSound", part<AudioSource>("Open sound"), "wagons", wagons, "train", train.gameObject,
            "trainName", part<UnityEngine.UI.Text>("Train name", false), "coins", coins, "countLabel", count.gameObject,
            "coinsWagon", coinsWagon.gameObject, "coinsLabel", label<NumberLabel>("Coins label", true), "background", part<GiftSceneBackground>("Background"),
            "drums", part<AudioSource>("Drums"), "winMusic", part<AudioSource>("Win music"), "changeScene", part<ChangeScene>("Change scene"));
        return gift;
    }

    #endregion

    #region Issue 4

    /// <summary>Stands in for the event wiring that a prefab's copies carry: runs on each copy's Awake.</summary>
    public sealed class Wiring : MonoBehaviour
    {
        public Action<GameObject> wire;
        /// <summary>
        /// The wiring action must be set before the object wakes; an unset one throws here.
        /// </summary>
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
        // Loading first clears the previous scene, so the objects built below belong to "Level
        // select".
        load("Level select");
        var scene = new GameObject("Level select").transform;
        // The root stays inactive until the end, so no Awake or OnEnable runs before the fields
        // and listeners are set.
        scene.gameObject.SetActive(false);
        add<EventSystem>(scene, "EventSystem");
        var pivot = add<Transform>(scene, "Camera pivot");
        pivot.position = new Vector3(0, 50, 0);
        pivot.rotation = Quaternion.Euler(90, 0, 0);
        // Camera, InputHandler, OutlineEffect and DarkenBackgroundEffect are added before
        // CameraHandler, which add then returns.
        var camera = add<CameraHandler>(pivot, "Main Camera", typeof(Camera), typeof(InputHandler), typeof(OutlineEffect), typeof(DarkenBackgroundEffect));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographic = true;
        camera.GetComponent<Camera>().orthographicSize = 40;
        // ~0 is a mask of every layer.
        camera.GetComponent<InputHandler>().layer = ~0;
        camera.disableInteractionOnFollow = camera.constrainToBounds = false;

        // The Canvas object has a RectTransform, so every child made under it through child gets
        // one too.
        var canvas = add<Canvas>(scene, "Canvas", typeof(RectTransform));
        var panel = add<LevelsPanel2>(canvas, "Levels");
        // The object that LevelsPanel2 copies for each level; its Wiring gives each copy its
        // listeners when the copy wakes.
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
            // Worlds sit 20 units apart, centred on x 0: the five ids go to x -40, -20, 0, 20 and
            // 40.
            world.transform.position = new Vector3(20 * i - 40, 0, 0);
            world.GetComponent<BoxCollider>().size = new Vector3(10, 1, 10);
            // One cube per catalogue level of this world, 2 units apart at height 1, e.g. the
            // third level of a world at local x 4.
            var cubes = Data.data().worldController.levels.Where(l => l.worldId == id).Select((l, n) =>
            {
                var cube = add<LevelSelectCube>(world, "Level", typeof(MeshRenderer));
                cube.transform.localPosition = new Vector3(2 * n, 1, 0);
                return set(cube, "levelId", l.levelId);
            }).ToArray();
            // One path per cube, path n joining level n to n + 1, so three cubes give paths 0→1,
            // 1→2 and 2→3, each with two points.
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
            // Only the tutorial world unlocks the bundle, the same one the controller gets as
            // firstBundle.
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
        // Each trophy is named after the LevelSelectTrophies field it fills and set by that name,
        // so the names must match the fields exactly.
        foreach (var name in new[] { "rainbowRailTrophy", "skyscraberTrophy", "treeTrophy", "siloTrophy", "harvestTrophy" })
        {
            var trophy = add<FastSpin>(trophies, name, typeof(MeshRenderer));
            add<Transform>(trophy, "Shine").gameObject.SetActive(false);
            set(trophies, name, trophy);
        }

        var controller = add<LevelSelectController>(scene, "Controller");
        set(set(set(set(controller, "worldsDropInAnimation", dropIn), "cameraHandler", camera), "inputHandler", camera.GetComponent<InputHandler>()), "levelsPanel", panel);
        set(set(set(controller, "regionUnlockPanel", regionPanel), "rocketTrophies", trophies), "firstBundle", bundle);
        // Runs after the sets above, so wire keeps those values and only fills fields still empty,
        // making children named after fields, such as the controller's ui.
        foreach (var behaviour in scene.GetComponentsInChildren<MonoBehaviour>(true)) wire(behaviour);

        // Set before the scene wakes, so the button's own Awake and that of every copy made later
        // find the action.
        button.GetComponent<Wiring>().wire = copy =>
        {
            var level = copy.GetComponent<LevelButton>();
            level.onEnter.AddListener(panel.didEnterLevel);
            level.onOpen.AddListener(panel.didOpenLevel);
            level.onHatUpgrade.AddListener(panel.showHatUpgradeStars);
            // The true argument also searches inactive children.
            level.GetComponentInChildren<LevelEnterButton>(true).button.onClick.AddListener(level.selectLevel);
        };
        panel.onEnterLevel.AddListener(controller.enterLevel);
        region.GetComponentInChildren<Button>(true).onClick.AddListener(region.buttonClicked);
        region.onClick.AddListener(controller.unlockSelectedWorld);
        // Read after wire filled the field, so the listener below calls the ChangeScene wire
        // created.
        var changeScene = (ChangeScene)get(controller, "changeScene");
        ((Component)get(controller, "buildButton")).GetComponentInChildren<Button>(true).onClick.AddListener(() => changeScene.goToEditor(false));
        foreach (var world in worlds)
        {
            world.onSelect.AddListener(controller.interactWorld);
            // Both chest events go to the controller, once the chest starts opening and once it
            // has opened.
            world.GetComponentInChildren<LevelSelectChest>(true).onBeginUnlock.AddListener(controller.beginChestUnlock);
            world.GetComponentInChildren<LevelSelectChest>(true).onUnlock.AddListener(controller.editorPiecesUnlocked);
        }
        // These paths exist only because wire named each new child after its field; a name that
        // changed would make Find return null and this line throw.
        foreach (var hidden in new[] { "Controller/ui/worldCompleteScreen", "Controller/ui/freeGiftScreen", "Controller/newPiecesUnlockedScreen", "Canvas/Region unlock/Button" })
            scene.Find(hidden).gameObject.SetActive(false);
        // Waking the whole scene now runs every Awake and OnEnable with fields and listeners in
        // place.
        scene.gameObject.SetActive(true);
        return controller;
    }

    public static CampaignWorld world(WorldId id)
    {
        // Fails with a NullReferenceException when no DropInWorlds exists, for instance before
        // levelSelect has run.
        return Object.FindObjectOfType<DropInWorlds>().getWorldForWorldId(id);
    }

    /// <summary>Clicks a UI button as the EventSystem does.</summary>
    public static void press(Component holder, string path = null)
    {
        (path == null ? holder.transform : holder.transform.Find(path)).GetComponentInChildren<Button>(true).OnPointerClick(new PointerEventData(EventSystem.current));
    }

    public static T find<T>(Component holder, string path)
    {
        // Find returns null for a wrong path, which throws here.
        return holder.transform.Find(path).GetComponent<T>();
    }

    public static T add<T>(Component parent, string name, params Type[] others) where T : Component
    {
        var go = child(parent, name);
        // The extra types go on first, so a RequireComponent of T can rely on them.
        foreach (var type in others) go.AddComponent(type);
        // Takes the T already there, for instance one an extra type or RequireComponent added, and
        // adds one only when none exists.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static GameObject child(Component parent, string name)
    {
        // UI parents get UI children, e.g. anything under the Canvas gets a RectTransform.
        var go = parent.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static Component added(GameObject go, Type type, int depth)
    {
        var component = go.AddComponent(type);
        // Wires every behaviour now on the object, the new one and any it required, one level
        // shallower than the caller.
        foreach (var behaviour in go.GetComponents<MonoBehaviour>()) wire(behaviour, depth);
        return component;
    }

    /// <summary>
    /// Gives each unset serialized field of a game behaviour what its scene or prefab holds: a component
    /// of its own object that no other field holds, or else of a new child named after the field (wired in
    /// turn); a child object; an asset named after the field; a linear curve; an event; an empty array.
    /// Public GameObject fields, targets set while playing, stay empty.
    /// </summary>
    public static T wire<T>(T component, int depth = 3) where T : Component
    {
        // Holds every value this component's fields already have, so one component on the object
        // is given to only one field.
        var taken = new System.Collections.Generic.List<object>();
        // Walks from the runtime type up to the first type from UnityEngine's assembly, so
        // MonoBehaviour's own fields stay untouched; DeclaredOnly visits each field once.
        for (var type = component.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                Type t = field.FieldType;
                object value = field.GetValue(component);
                bool serialized = field.IsDefined(typeof(SerializeField), false);
                // A field is kept if it has a value, except an AnimationCurve with no keys, which
                // counts as unset. It is also kept if marked NonSerialized, or if private without
                // SerializeField. Kept values, null ones too, still go into taken.
                if (value != null && !(value is AnimationCurve && ((AnimationCurve)value).length == 0) || field.IsNotSerialized || !serialized && !field.IsPublic) { taken.Add(value); continue; }
                var own = typeof(Component).IsAssignableFrom(t) ? component.GetComponent(t) : null;
                // A private serialized GameObject gets a new child named after the field; a public
                // one with no SerializeField stays null.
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
                // The new value joins taken, so a later field of the same component type gets its
                // own child.
                taken.Add(value);
            }
        return component;
    }

    #endregion

    #region Issue 5
    /// <summary>The objects of the "Editor" scene that the issue 5 tests read and drive.</summary>
    public sealed class EditorScene
    {
        public EditorController controller;
        public EditorInput input;
        public LevelEditorUI ui;
        public AutoSave autoSave;
        public EditorTracksManager tracks;
        public PropertiesPanelUI properties;
        public SavePanelUI save;
        public StationEditUI station;
        public GameObject toolbar, indicators, tabs;
        public Transform buttons;
        public MouseoverTextUI mouseover;
        /// <summary>
        /// Reads the controller's level each time, so it follows a level the controller replaces.
        /// </summary>
        public CustomLevel level { get { return controller.level; } }
    }

    /// <summary>
    /// Built on the first editor() call and kept for the rest of the process, so every editor test
    /// shares these assets.
    /// </summary>
    public static Piece[] pieces;
    public static PieceBundle[] themes;
    /// <summary>
    /// First throws when no piece has that name.
    /// </summary>
    public static Piece piece(string name) { return pieces.First(p => p.name == name); }

    /// <summary>Adds a component (or takes the one RequireComponent added) and sets fields from name, value pairs.</summary>
    public static T add<T>(this GameObject go, params object[] fields) where T : Component
    {
        // Calling add twice on one object returns the same component and sets more fields, as
        // editor() does for InteractionManager.
        T c = go.GetComponent<T>() ?? go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            // Looks only at T's type, so a private field declared on a base class is not found and
            // f is null.
            var f = typeof(T).GetField((string)fields[i], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // Enum fields take plain numbers, e.g. ("trigger", 2) stores the Pop enum value whose
            // number is 2.
            f.SetValue(c, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, fields[i + 1]) : fields[i + 1]);
        }
        return c;
    }

    /// <summary>A new object under the parent; with no parent, a prefab under the assets.</summary>
    public static GameObject node(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // Objects without a parent go under Host.assets(), where the builders keep their prefabs
        // and shared assets.
        go.transform.SetParent(parent ?? Host.assets(), false);
        // Activity is set after parenting.
        go.SetActive(active);
        return go;
    }

    static Material material(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

    static GameObject box(GameObject parent, Vector3 position, Vector3 size, params Material[] materials)
    {
        var go = node("Mesh", parent.transform);
        go.transform.localPosition = position;
        go.transform.localScale = size;
        // The eight corners of a unit cube, x from bit 0 of i, y from bit 1, z from bit 2: i = 5
        // (binary 101) gives (0.5, -0.5, 0.5). The mesh has vertices only.
        var cube = new Mesh { vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f)).ToArray() };
        go.add<MeshFilter>("sharedMesh", cube);
        // With no materials given the box gets one named "Track".
        go.add<MeshRenderer>("sharedMaterials", materials.Length > 0 ? materials : new[] { material("Track") });
        return go;
    }

    static TrackConnector connector(Transform parent, string name, Vector3 position, Vector3 direction, bool collider = true)
    {
        var go = node(name, parent);
        go.layer = LayerMask.NameToLayer("TrackConnectors");
        go.transform.localPosition = position;
        go.transform.localRotation = Quaternion.LookRotation(direction);
        go.transform.localScale = Vector3.one * 0.1f;
        // The collider is optional; the switch's From and To connectors have none.
        if (collider) go.add<BoxCollider>();
        return go.add<TrackConnector>();
    }

    /// <summary>A track piece entering at its back edge heading forward, its points named as prefabs name them.</summary>
    static GameObject track(Transform parent, string name, string tag, Vector3 endDirection, params Vector3[] points)
    {
        var go = node(name, parent);
        go.tag = tag;
        go.add<TrackPiece>();
        // Start faces back at the first point and End faces endDirection at the last.
        connector(go.transform, "Start", points[0], Vector3.back);
        connector(go.transform, "End", points[points.Length - 1], endDirection);
        // Points are numbered from 01 in two digits, e.g. three points give Cube 01, Cube 02 and
        // Cube 03.
        for (int i = 0; i < points.Length; i++) node("Cube " + (i + 1).ToString("00"), go.transform).add<TrackPoint>().transform.localPosition = points[i];
        // A flat box 0.2 wide and 1 long as the visible track.
        box(go, Vector3.zero, new Vector3(0.2f, 0.02f, 1f));
        return go;
    }

    static GameObject vehicle<T>(string name, out GameObject model) where T : Train
    {
        // The model is a separate root used as the piece's editor substitute; the playable vehicle
        // is the second root.
        model = node(name + " model");
        box(node("Engine", model.transform), Vector3.up * 0.1f, Vector3.one * 0.1f);
        var root = node(name);
        var engine = node("Engine", root.transform);
        // Speed, length and the mesh are set; the lists and arrays start empty.
        engine.add<T>("length", 0.4f, "speed", 0.001f, "mesh", box(engine, Vector3.up * 0.1f, Vector3.one * 0.1f), "seats", new System.Collections.Generic.List<GameObject>(),
            "materials", new Material[0], "brakeParticles", new ParticleSystem[0], "brakeLights", new GameObject[0]);
        return root;
    }

    static Piece newPiece(string name, PieceType type, int theme, GameObject prefab, GameObject substitute = null, bool snap = true)
    {
        var p = ScriptableObject.CreateInstance<Piece>();
        p.name = p.editorName = name;
        p.type = type;
        p.pieceBundle = themes[theme];
        p.prefab = prefab;
        p.editorSubstitute = substitute;
        p.snap = snap;
        // Only roads and the straight track are marked symmetrical.
        p.symmetrical = type == PieceType.road || name == "Track - Straight";
        p.thumbnail = new Texture2D(64, 64);
        return p;
    }

    /// <summary>The piece assets: a grass theme with tracks, a switch, a station, a train, a road and a car, a winter theme with a snowman, and a desert theme.</summary>
    static void buildPieces()
    {
        // Three themes by index: 0 grass, 1 winter, 2 desert; newPiece's theme argument is this
        // index.
        themes = new[] { "grass", "winter", "desert" }.Select(id =>
        {
            var theme = ScriptableObject.CreateInstance<PieceBundle>();
            theme.id = theme.name = id;
            theme.island = node(id + " island");
            theme.music = new AudioClip { name = id + " music" };
            return theme;
        }).ToArray();
        // Straight points run down the middle; turn points bend from the back edge to the right
        // edge along a quarter circle of radius 0.5 centred at (0.5, 0, -0.5). Its midpoint is 0.5
        // − 0.5·cos 45° ≈ 0.146 on each axis.
        var straight = new[] { new Vector3(0, 0, -0.5f), Vector3.zero, new Vector3(0, 0, 0.5f) };
        var turn = new[] { new Vector3(0, 0, -0.5f), new Vector3(0.146f, 0, -0.146f), new Vector3(0.5f, 0, 0) };
        var straightTrack = track(null, "Track straight", "Rail", Vector3.forward, straight);
        straightTrack.add<StraightTrack>();
        var trackSwitch = node("Track switch");
        track(trackSwitch.transform, "Straight", "Rail", Vector3.forward, straight);
        track(trackSwitch.transform, "Turn", "Rail", Vector3.right, turn);
        trackSwitch.add<EditorSwitchPiece>();
        // From and To sit at the same point facing opposite ways and have no colliders; the two
        // arrows show the straight and the turn.
        trackSwitch.add<TrackSwitch>("fromConnector", connector(trackSwitch.transform, "From", straight[0], Vector3.back, false),
            "toConnector", connector(trackSwitch.transform, "To", straight[0], Vector3.forward, false),
            "arrows", new[] { box(trackSwitch, new Vector3(0, 0, 0.3f), Vector3.one * 0.1f), box(trackSwitch, new Vector3(0.3f, 0, 0), Vector3.one * 0.1f) });
        var station = node("Station");
        var stationModel = node("Station model");
        box(stationModel, Vector3.zero, new Vector3(0.5f, 0.2f, 1), material("Base"), material("Variable"));
        station.add<AudioSource>();
        // Four type materials and a station mesh like the model's, with two materials.
        station.add<Station>("materials", Enumerable.Range(0, 4).Select(i => material("Type " + i)).ToArray(), "platforms", new[] { station.transform },
            "stationMesh", box(station, Vector3.zero, new Vector3(0.5f, 0.2f, 1), material("Base"), material("Variable")), "spawnRate", 100000);
        GameObject trainModel, carModel;
        var train = vehicle<Train>("Train", out trainModel);
        var car = vehicle<Car>("Car", out carModel);
        var snowman = node("Snowman");
        box(snowman, Vector3.zero, Vector3.one * 0.3f);
        // The winter theme holds only the snowman and the desert theme holds no piece.
        pieces = new[] {
            newPiece("Track - Straight", PieceType.track, 0, straightTrack),
            newPiece("Track - Turn", PieceType.track, 0, track(null, "Track turn", "Rail", Vector3.right, turn)),
            newPiece("Track - Switch", PieceType.trackSwitch, 0, trackSwitch),
            newPiece("Station", PieceType.station, 0, station, stationModel),
            newPiece("Train", PieceType.train, 0, train, trainModel, false),
            newPiece("Road", PieceType.road, 0, track(null, "Road straight", "Road", Vector3.forward, straight)),
            newPiece("Car", PieceType.car, 0, car, carModel, false),
            newPiece("Snowman", PieceType.decoration, 1, snowman),
        };
    }

    static NumberLabel label(GameObject parent)
    {
        var go = node("Label", parent.transform);
        // The label's Text is on the label's own object.
        return go.add<NumberLabel>("text", go.add<Text>());
    }

    /// <summary>
    /// The volume drives an AudioSource on the same object along a linear curve.
    /// </summary>
    static AudioSourceVolume volume(GameObject go) { return go.add<AudioSourceVolume>("audioSource", go.add<AudioSource>(), "curve", AnimationCurve.Linear(0, 0, 1, 1)); }

    static Fade fade(GameObject parent) { return node("Fade", parent.transform).add<Fade>(); }

    /// <summary>A pop that plays when its object is enabled and disables it after popping out.</summary>
    public static Pop pop(GameObject go) { return go.add<Pop>("trigger", 2, "onPop", new UnityEngine.Events.UnityEvent(), "curve", AnimationCurve.Linear(0, 0, 1, 1), "inverseCurve", AnimationCurve.Linear(0, 1, 1, 0)); }

    /// <summary>The level controller prefab that play mode copies: a LevelController in editor mode with its game canvas.</summary>
    static LevelController levelControllerPrefab()
    {
        var root = node("Level controller");
        var canvas = node("Game canvas", root.transform);
        var music = node("Music", canvas.transform);
        music.tag = "Music";
        var clock = node("Clock", canvas.transform).add<Clock>();
        var number = label(canvas);
        var intro = node("Intro", canvas.transform, false);
        var darkener = fade(intro);
        darkener.gameObject.add<Image>();
        var sound = volume(music);
        var move = node("Stats", intro.transform);
        // One NumberLabel serves all four counters and the time left, one clock all three colours
        // and one volume both players, so these fields share objects.
        var ui = canvas.add<GameCanvas>("audioHandler", canvas.add<AudioHandler>("musicPlayer", music.add<AudioSource>(), "ambiencePlayer", music.add<AudioSource>(),
                "musicVolume", sound, "ambienceVolume", sound),
            "coinsGained", number, "coinsTotal", number, "passengersTransported", number, "passengersTotal", number, "stats", canvas.add<StatsPanel>("timeLeft", number,
                "secondsLabel", canvas.add<Text>(), "clock", clock.gameObject.add<ClockParent>("greenClock", clock, "yellowClock", clock, "redClock", clock)),
            "introScreen", intro.add<GameIntroScreen>("statsTarget", move.add<RectTransform>(), "statsOriginalPosition", move.transform, "darkener", darkener,
                "statsMove", move.add<PanelMove>("rect", move.transform, "curve", AnimationCurve.Linear(0, 0, 1, 1)), "fade", darkener, "levelName", node("Name", intro.transform).add<Text>()),
            "pauseScreen", node("Pause", canvas.transform, false).add<GamePauseScreen>("levelName", canvas.GetComponent<Text>()),
            "gameOverScreen", node("Game over", canvas.transform, false).add<GameOverScreen>(), "winScreen", node("Win", canvas.transform, false).add<GameWinScreen>());
        // Built with no parent, so it lives under the assets as the prefab play mode copies.
        return root.add<LevelController>("ui", ui, "levelEditorMode", true);
    }

    static PieceTabUI tab(GameObject parent, PieceType type)
    {
        var go = node(type.ToString(), parent.transform);
        go.add<Button>();
        // Each tab is named after its piece type and has a Button, a background and a Text child.
        return go.add<PieceTabUI>("background", go.add<Image>(), "text", node("Text", go.transform).add<Text>(), "type", type);
    }

    static ThemeButtonUI themeButton(GameObject parent, int theme)
    {
        var go = node("Theme", parent.transform);
        // The locked overlay starts hidden, the chest shown.
        return go.add<ThemeButtonUI>("_theme", themes[theme], "_button", go.add<Button>(), "img", go.add<Image>(),
            "lockedOverlay", node("Locked", go.transform, false).add<Image>(), "lockedChest", node("Chest", go.transform).add<Image>());
    }

    static InputField field(GameObject parent) { return node("Field", parent.transform).add<InputField>(); }

    /// <summary>
    /// Builds what the "Editor" scene holds (camera rig, event system, EditorController with the tracks
    /// manager, placements, autosave, themes and pieces, EditorInput, the editor UI and its panels) and runs its first frame.
    /// </summary>
    public static EditorScene editor(int autosaveInterval = 300)
    {
        // Unlocks the grass theme in the save, the theme every built piece except the snowman
        // belongs to.
        if (pieces == null) buildPieces();
        Data.data().unlockPieceBundle(themes[0]);
        var e = new EditorScene();
        var root = new GameObject("Editor scene");
        // The root stays inactive until every field is set, so no editor component wakes early.
        root.SetActive(false);
        node("EventSystem", root.transform).add<UnityEngine.EventSystems.EventSystem>();
        var rig = node("Camera rig", root.transform);
        rig.transform.position = Vector3.up * 20;
        var cam = node("Main Camera", rig.transform);
        cam.tag = "MainCamera";
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        cam.add<Camera>("orthographic", true);
        var outlineEffect = cam.add<OutlineEffect>();
        var inputHandler = cam.add<InputHandler>();
        var plane = node("Plane", root.transform);
        plane.layer = LayerMask.NameToLayer("EditorPlane");
        // A flat 200 by 200 box on the EditorPlane layer under the whole editing area.
        plane.add<BoxCollider>("size", new Vector3(200, 0, 200));

        var go = node("Editor", root.transform);
        e.tracks = go.add<EditorTracksManager>();
        // The autosave interval is given in the same units AutoSave reads; 300 unless a test
        // passes another.
        e.autoSave = go.add<AutoSave>("autosaveInterval", autosaveInterval);
        var list = ScriptableObject.CreateInstance<PieceList>();
        list.pieces = pieces;
        go.add<Pieces>("pieceList", list);
        go.add<Themes>("bundles", themes);
        go.add<TrainModelConnector>("tracksManager", e.tracks);
        e.indicators = node("Indicators", root.transform);
        e.indicators.add<DisconnectedTrackDetector>("tracksManager", e.tracks, "disconnectedRailIndicatorPrefab", node("Rail end"), "disconnectedRoadIndicatorPrefab", node("Road end"));

        var input = node("Input", root.transform);
        e.input = input.add<EditorInput>("trackPlacement", go.add<TrackPlacement>("tracksManager", e.tracks),
            "trainPlacement", go.add<TrainPlacement>("tracksManager", e.tracks), "carPlacement", go.add<CarPlacement>("tracksManager", e.tracks),
            "inputHandler", inputHandler, "interactionManager", input.add<InteractionManager>(), "mouse", input.add<EditorMouse>("camera", cam.GetComponent<Camera>()),
            "outline", input.add<EditorOutline>("outlineEffect", outlineEffect), "cursor", input.add<EditorCursor>("bulldozerPrefab", node("Bulldozer")));
        set(input.GetComponent<EditorCursor>(), "outline", input.GetComponent<EditorOutline>());

        var canvas = node("Canvas", root.transform);
        var darken = fade(canvas);
        e.toolbar = node("Toolbar", canvas.transform);
        e.buttons = node("Pieces", e.toolbar.transform).transform;
        e.tabs = node("Tabs", e.toolbar.transform);
        var mouseover = node("Mouseover", canvas.transform, false);
        e.mouseover = mouseover.add<MouseoverTextUI>("label", mouseover.add<Text>());
        var panel = node("Properties", canvas.transform, false);
        // Each panel starts inactive with a Pop that plays when the panel is shown.
        pop(panel);
        e.properties = panel.add<PropertiesPanelUI>("levelNameField", field(panel), "passengerGoalField", field(panel), "timeLimitField", field(panel),
            "themeButtons", new[] { themeButton(panel, 0), themeButton(panel, 1), themeButton(panel, 2) }, "darken", darken);
        panel = node("Save", canvas.transform, false);
        pop(panel);
        e.save = panel.add<SavePanelUI>("resultText", panel.add<Text>(), "inputField", field(panel), "darken", darken);
        panel = node("Station edit", canvas.transform, false);
        panel.add<RectTransform>();
        pop(panel);
        e.station = panel.add<StationEditUI>();
        foreach (var name in new[] { "station", "passenger" })
            for (int i = 1; i < 5; i++) set(e.station, name + "Button" + i, node("Button", panel.transform).add<Image>().gameObject.add<Button>());
        // Returns the InteractionManager already made for EditorInput and gives it the station
        // panel.
        input.add<InteractionManager>("stationEditUI", e.station);

        // The button prefab has no parent, so it is kept under the assets and copied into the
        // palette.
        var pieceButton = node("Piece button");
        pieceButton.add<PieceButtonUI>("_button", pieceButton.add<Button>(), "background", pieceButton.add<Image>(), "thumbnail", node("Thumbnail", pieceButton.transform).add<Image>(),
            "lockedOverlay", node("Locked", pieceButton.transform, false).add<Image>(), "lockedChest", node("Chest", pieceButton.transform).add<Image>(), "mouseoverText", pieceButton.add<MouseoverText>());
        e.ui = canvas.add<LevelEditorUI>("pieceButtonPrefab", pieceButton.GetComponent<PieceButtonUI>(), "pieceButtonParent", e.buttons, "mouseoverTextUI", e.mouseover,
            "tabs", Enum.GetValues(typeof(PieceType)).Cast<PieceType>().Select(type => tab(e.tabs, type)).ToArray(),
            "toolbar", e.toolbar, "propertiesPanel", e.properties, "savePanel", e.save);

        var audio = node("Editor audio", go.transform);
        e.controller = go.add<EditorController>("levelControlPrefab", levelControllerPrefab(), "editorUI", e.ui, "input", e.input, "tracksManager", e.tracks,
            "editorAudio", audio.add<EditorAudio>("audioSource", audio.add<AudioSource>()), "editorParticles", go.add<EditorParticles>("buildParticlesPrefab", node("Build"), "demolishParticlesPrefab", node("Demolish")),
            "autoSave", e.autoSave, "inputHandler", inputHandler, "outlineUnderCursor", cam.add<OutlineObjectUnderCursor>(), "cameraHandler", cam.add<CameraHandler>());
        // The input, toolbar and indicators each get RemoveInPlayMode pointed at the controller.
        foreach (var removed in new[] { input, e.toolbar, e.indicators }) removed.add<RemoveInPlayMode>("editor", e.controller);
        root.SetActive(true);
        // One frame after waking, so Start has run before the test acts.
        frames(1);
        return e;
    }

    /// <summary>Places three joined straights along z and a train on the middle one.</summary>
    public static void line(this EditorScene e)
    {
        // Straights clicked into the cells at z 0, 1 and 2, joined end to end along z.
        for (int z = 0; z < 3; z++) e.place("Track - Straight", 0, z);
        e.select("Train");
        // Clicks onto the middle straight at z 1.
        click(0.05f, 1.1f);
    }

    /// <summary>Points the mouse at a spot of the editor plane, as the top-down camera sees it.</summary>
    public static void mouseAt(float x, float z) { Input.mousePosition = new Vector3(640 + x * 72, 360 + z * 72, 0); }

    public static void click(float x, float z, int button = 0)
    {
        // mouseAt turns plane units into pixels around (640, 360) at 72 per unit, e.g. x 1, z -2
        // gives (712, 216).
        mouseAt(x, z);
        // Three frames: the first sees the mouse move, the second the button down, the third the
        // button up.
        foreach (var pressed in new[] { true, false }) { frames(1); Input.Set(button, pressed); }
        frames(1);
    }


    /// <summary>Presses the piece's tab and its button in the palette, unless the piece is already selected.</summary>
    public static void select(this EditorScene e, string name, bool flipped = false)
    {
        var p = piece(name);
        // Nothing is pressed when the piece is already selected.
        if (e.input.SelectedPiece == p) return;
        // First throws if no tab or no palette button matches, e.g. a flipped button that does not
        // exist.
        press(e.tabs.GetComponentsInChildren<PieceTabUI>().First(t => t.type == p.type));
        press(e.buttons.GetComponentsInChildren<PieceButtonUI>().First(b => b.piece == p && b.flipped == flipped));
    }

    /// <summary>Selects a piece and clicks it into place (a little inside the grid cell at x, z).</summary>
    public static PieceInstance place(this EditorScene e, string name, float x, float z)
    {
        e.select(name);
        // Clicks 0.1 inside the cell, away from its edges.
        click(x + 0.1f, z + 0.1f);
        // If the click placed nothing, this returns the piece placed earlier, or null when there
        // is none.
        return e.level.placedPieces.LastOrDefault();
    }
    #endregion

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

    /// <summary>
    /// Prefabs kept under the assets and built once per process, then shared by every level scene.
    /// </summary>
    static GameObject person, coin, explosion;

    /// <summary>
    /// The scene of grasslands level 1, built inactive for a test to add to before <see cref="play"/>: tracks of
    /// 4 units along z from 0, a stopped train with a wagon heading +z from z 3.5, a station of type 1 spawning
    /// no one beside z 10, a LevelController with its GameCanvas, a main camera looking down, an EventSystem.
    /// </summary>
    public static LevelScene level(int pieces = 6, int timeLimit = 30)
    {
        // A static that an earlier test may have set is cleared.
        Wagon.crashParent = null;
        if (!person)
        {
            person = part(Host.assets(), "Person", Vector3.zero, typeof(MeshRenderer), typeof(Person));
            person.GetComponent<MeshRenderer>().sharedMaterials = materials("Person");
            person.GetComponent<Person>().materials = materials("Red", "Green", "Blue", "Yellow");
            coin = part(Host.assets(), "Coin", Vector3.zero);
            explosion = part(Host.assets(), "Explosion", Vector3.zero);
        }
        // The root stays inactive until play, so a test can add objects before anything wakes.
        var scene = new LevelScene { root = new GameObject("Level").transform, pieces = new TrackPiece[pieces] };
        scene.root.gameObject.SetActive(false);
        // Piece i is centred at z 4i + 2 and spans z 4i to 4i + 4, so the default six pieces cover
        // z 0 to 24.
        for (int i = 0; i < pieces; i++) scene.pieces[i] = track(scene.root, new Vector3(0, 0, 4 * i + 2), Quaternion.identity);
        scene.train = vehicle<Train>(scene.root, "Train", new Vector3(0, 0, 6));
        // The wagon sits one length behind the train, each 1 long.
        scene.train.wagon = scene.wagon = vehicle<Wagon>(scene.root, "Wagon", new Vector3(0, 0, 5));
        // Station type 1 at z 10, with no generateType set, so it spawns no one.
        scene.station = station(scene.root, 10, 1);
        // The pivot's DropIn3D is wired before the camera goes under it.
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
        // Called after activation and before the first frame, so the controller holds the scene's
        // stations, cars and trains when that frame runs.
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
        // Each sound gets a one second clip and does not play on wake.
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
        // Reuses a T that is already there, for instance when T is BoxCollider itself, and adds
        // one otherwise.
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
            // Start sits at z -2 and End at z 2; Start is turned 180 degrees to face -z and End
            // faces +z.
            var connector = add<TrackConnector>(piece.transform, end == 0 ? "Start" : "End", new Vector3(0, 0, end * 4 - 2), typeof(BoxCollider)).transform;
            connector.gameObject.layer = LayerMask.NameToLayer("TrackConnectors");
            connector.localScale = Vector3.one * 0.2f;
            connector.localRotation = Quaternion.Euler(0, 180 - end * 180, 0);
            // Track points lie 1.5 units either side of the centre: Cube 01 at z -1.5, Cube 02 at
            // 1.5.
            add<TrackPoint>(piece.transform, "Cube 0" + (end + 1), new Vector3(0, 0, end * 3 - 1.5f));
        }
        // TrackPiece is added after its children exist, so they are there when it wakes in an
        // active scene.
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
        // The mesh collider is off, so only the trigger box and the tap target can be hit.
        vehicle.mesh.GetComponent<BoxCollider>().enabled = false;
        vehicle.explosionObject = explosion;
        // The tap target is on the Interactable layer, the only layer the level's InputHandler
        // picks.
        add<WagonInteract>(vehicle.transform, "Tap", Vector3.zero, typeof(BoxCollider)).gameObject.layer = LayerMask.NameToLayer("Interactable");
        // startEvent is private to Train, so only trains get it, through reflection.
        if (vehicle is Train) typeof(Train).GetField("startEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vehicle, new TrainEvent());
        return vehicle;
    }

    /// <summary>A station beside the track at z, with its "At station cube" on the track.</summary>
    public static Station station(Transform parent, float z, int type, params int[] generates)
    {
        var station = add<Station>(parent, "Station", new Vector3(2, 0, z), typeof(AudioSource));
        // At local x -2 the cube sits on the track at x 0, level with the station.
        trigger<Transform>(station.transform, "At station cube", new Vector3(-2, 0, 0), Vector3.one * 0.5f).tag = "At station cube";
        station.platforms = new[] { part(station.transform, "Platform", Vector3.zero).transform };
        station.stationMesh = part(station.transform, "Mesh", Vector3.zero, typeof(MeshRenderer));
        station.stationMesh.GetComponent<MeshRenderer>().sharedMaterials = materials("Variable");
        station.materials = materials("Red", "Green", "Blue", "Yellow");
        station.personPrefab = person;
        station.coinPrefab = coin;
        station.type = type;
        // Each number sets a field, e.g. station(root, 10, 1, 2, 3) sets generateType2 and
        // generateType3.
        foreach (int generated in generates) set(station, "generateType" + generated, true);
        return station;
    }

    /// <summary>A "Road straight" whose "Left" lane has points one unit apart along z; returns the lane.</summary>
    public static Transform road(Transform parent, Vector3 position, int points)
    {
        var road = part(parent, "Road straight", position);
        road.tag = "Road";
        var lane = part(road.transform, "Left", Vector3.zero).transform;
        // Points run from Cube 01 at z 0 to the last at z points − 1.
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
        // The hands exist because wire made them for ClockParent's fields; each gets a Pop wired
        // in turn.
        foreach (var hand in new[] { clock.greenClock, clock.yellowClock, clock.redClock }) wire(hand.gameObject.AddComponent<Pop>());
        set(canvas, "stats", stats);
        set(canvas, "clock", clock);
        var win = add<GameWinScreen>(canvas.transform, "winScreen", Vector3.zero);
        set(win, "hatImage", wire(add<Pop>(win.transform, "hatImage", Vector3.zero, typeof(UnityEngine.UI.Image), typeof(AudioSource))).GetComponent<UnityEngine.UI.Image>());
        set(canvas, "winScreen", wire(win));
        // Runs after stats, clock and winScreen are set, so those are kept and only the other
        // fields are filled.
        wire(canvas);
        ((Component)get(get(canvas, "introScreen"), "darkener")).gameObject.AddComponent<UnityEngine.UI.Image>();
        // All four screens start hidden.
        foreach (var screen in new[] { "introScreen", "pauseScreen", "gameOverScreen", "winScreen" }) ((Component)get(canvas, screen)).gameObject.SetActive(false);
        return canvas;
    }

    /// <summary>A tap as the player makes it: press and release over the object.</summary>
    public static void tap(Component target)
    {
        // Aims at the screen point of the target's position, then holds the button for one frame
        // and releases it the next.
        Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
        Input.Set(0, true);
        frames(1);
        Input.Set(0, false);
        frames(1);
    }

    /// <summary>The text that a NumberLabel field of the component shows.</summary>
    public static string shown(object component, string label)
    {
        // Goes through the field to its NumberLabel, then through that label's text field to the
        // shown string.
        return ((UnityEngine.UI.Text)get(get(component, label), "text")).text;
    }
    #endregion
}
