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
                if (value != null || field.IsNotSerialized || !serialized && !field.IsPublic) { taken.Add(value); continue; }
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
