// Shared building code of the tests: a fresh engine state and save folder for each test, the host's
// Data prefab, frames, and serialized fields set as a scene would.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LevelEditor;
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
        public CustomLevel level { get { return controller.level; } }
    }

    public static Piece[] pieces;
    public static PieceBundle[] themes;
    public static Piece piece(string name) { return pieces.First(p => p.name == name); }

    /// <summary>Adds a component (or takes the one RequireComponent added) and sets fields from name, value pairs.</summary>
    public static T add<T>(this GameObject go, params object[] fields) where T : Component
    {
        T c = go.GetComponent<T>() ?? go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            var f = typeof(T).GetField((string)fields[i], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            f.SetValue(c, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, fields[i + 1]) : fields[i + 1]);
        }
        return c;
    }

    /// <summary>A new object under the parent; with no parent, a prefab under the assets.</summary>
    public static GameObject node(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent ?? Host.assets(), false);
        go.SetActive(active);
        return go;
    }

    static Material material(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

    static GameObject box(GameObject parent, Vector3 position, Vector3 size, params Material[] materials)
    {
        var go = node("Mesh", parent.transform);
        go.transform.localPosition = position;
        go.transform.localScale = size;
        var cube = new Mesh { vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f)).ToArray() };
        go.add<MeshFilter>("sharedMesh", cube);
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
        if (collider) go.add<BoxCollider>();
        return go.add<TrackConnector>();
    }

    /// <summary>A track piece entering at its back edge heading forward, its points named as prefabs name them.</summary>
    static GameObject track(Transform parent, string name, string tag, Vector3 endDirection, params Vector3[] points)
    {
        var go = node(name, parent);
        go.tag = tag;
        go.add<TrackPiece>();
        connector(go.transform, "Start", points[0], Vector3.back);
        connector(go.transform, "End", points[points.Length - 1], endDirection);
        for (int i = 0; i < points.Length; i++) node("Cube " + (i + 1).ToString("00"), go.transform).add<TrackPoint>().transform.localPosition = points[i];
        box(go, Vector3.zero, new Vector3(0.2f, 0.02f, 1f));
        return go;
    }

    static GameObject vehicle<T>(string name, out GameObject model) where T : Train
    {
        model = node(name + " model");
        box(node("Engine", model.transform), Vector3.up * 0.1f, Vector3.one * 0.1f);
        var root = node(name);
        var engine = node("Engine", root.transform);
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
        p.symmetrical = type == PieceType.road || name == "Track - Straight";
        p.thumbnail = new Texture2D(64, 64);
        return p;
    }

    /// <summary>The piece assets: a grass theme with tracks, a switch, a station, a train, a road and a car, a winter theme with a snowman, and a desert theme.</summary>
    static void buildPieces()
    {
        themes = new[] { "grass", "winter", "desert" }.Select(id =>
        {
            var theme = ScriptableObject.CreateInstance<PieceBundle>();
            theme.id = theme.name = id;
            theme.island = node(id + " island");
            theme.music = new AudioClip { name = id + " music" };
            return theme;
        }).ToArray();
        var straight = new[] { new Vector3(0, 0, -0.5f), Vector3.zero, new Vector3(0, 0, 0.5f) };
        var turn = new[] { new Vector3(0, 0, -0.5f), new Vector3(0.146f, 0, -0.146f), new Vector3(0.5f, 0, 0) };
        var straightTrack = track(null, "Track straight", "Rail", Vector3.forward, straight);
        straightTrack.add<StraightTrack>();
        var trackSwitch = node("Track switch");
        track(trackSwitch.transform, "Straight", "Rail", Vector3.forward, straight);
        track(trackSwitch.transform, "Turn", "Rail", Vector3.right, turn);
        trackSwitch.add<EditorSwitchPiece>();
        trackSwitch.add<TrackSwitch>("fromConnector", connector(trackSwitch.transform, "From", straight[0], Vector3.back, false),
            "toConnector", connector(trackSwitch.transform, "To", straight[0], Vector3.forward, false),
            "arrows", new[] { box(trackSwitch, new Vector3(0, 0, 0.3f), Vector3.one * 0.1f), box(trackSwitch, new Vector3(0.3f, 0, 0), Vector3.one * 0.1f) });
        var station = node("Station");
        var stationModel = node("Station model");
        box(stationModel, Vector3.zero, new Vector3(0.5f, 0.2f, 1), material("Base"), material("Variable"));
        station.add<AudioSource>();
        station.add<Station>("materials", Enumerable.Range(0, 4).Select(i => material("Type " + i)).ToArray(), "platforms", new[] { station.transform },
            "stationMesh", box(station, Vector3.zero, new Vector3(0.5f, 0.2f, 1), material("Base"), material("Variable")), "spawnRate", 100000);
        GameObject trainModel, carModel;
        var train = vehicle<Train>("Train", out trainModel);
        var car = vehicle<Car>("Car", out carModel);
        var snowman = node("Snowman");
        box(snowman, Vector3.zero, Vector3.one * 0.3f);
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
        return go.add<NumberLabel>("text", go.add<Text>());
    }

    static AudioSourceVolume volume(GameObject go) { return go.add<AudioSourceVolume>("audioSource", go.add<AudioSource>(), "curve", AnimationCurve.Linear(0, 0, 1, 1)); }

    static Fade fade(GameObject parent) { return node("Fade", parent.transform).add<Fade>(); }

    /// <summary>A pop that plays when its object is enabled and disables it after popping out.</summary>
    static Pop pop(GameObject go) { return go.add<Pop>("trigger", 2, "onPop", new UnityEngine.Events.UnityEvent(), "curve", AnimationCurve.Linear(0, 0, 1, 1), "inverseCurve", AnimationCurve.Linear(0, 1, 1, 0)); }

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
        var ui = canvas.add<GameCanvas>("audioHandler", canvas.add<AudioHandler>("musicPlayer", music.add<AudioSource>(), "ambiencePlayer", music.add<AudioSource>(),
                "musicVolume", sound, "ambienceVolume", sound),
            "coinsGained", number, "coinsTotal", number, "passengersTransported", number, "passengersTotal", number, "stats", canvas.add<StatsPanel>("timeLeft", number,
                "secondsLabel", canvas.add<Text>(), "clock", clock.gameObject.add<ClockParent>("greenClock", clock, "yellowClock", clock, "redClock", clock)),
            "introScreen", intro.add<GameIntroScreen>("statsTarget", move.add<RectTransform>(), "statsOriginalPosition", move.transform, "darkener", darkener,
                "statsMove", move.add<PanelMove>("rect", move.transform, "curve", AnimationCurve.Linear(0, 0, 1, 1)), "fade", darkener, "levelName", node("Name", intro.transform).add<Text>()),
            "pauseScreen", node("Pause", canvas.transform, false).add<GamePauseScreen>("levelName", canvas.GetComponent<Text>()),
            "gameOverScreen", node("Game over", canvas.transform, false).add<GameOverScreen>(), "winScreen", node("Win", canvas.transform, false).add<GameWinScreen>());
        return root.add<LevelController>("ui", ui, "levelEditorMode", true);
    }

    static PieceTabUI tab(GameObject parent, PieceType type)
    {
        var go = node(type.ToString(), parent.transform);
        go.add<Button>();
        return go.add<PieceTabUI>("background", go.add<Image>(), "text", node("Text", go.transform).add<Text>(), "type", type);
    }

    static ThemeButtonUI themeButton(GameObject parent, int theme)
    {
        var go = node("Theme", parent.transform);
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
        if (pieces == null) buildPieces();
        Data.data().unlockPieceBundle(themes[0]);
        var e = new EditorScene();
        var root = new GameObject("Editor scene");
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
        plane.add<BoxCollider>("size", new Vector3(200, 0, 200));

        var go = node("Editor", root.transform);
        e.tracks = go.add<EditorTracksManager>();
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
        input.add<InteractionManager>("stationEditUI", e.station);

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
        foreach (var removed in new[] { input, e.toolbar, e.indicators }) removed.add<RemoveInPlayMode>("editor", e.controller);
        root.SetActive(true);
        frames(1);
        return e;
    }

    /// <summary>Places three joined straights along z and a train on the middle one.</summary>
    public static void line(this EditorScene e)
    {
        for (int z = 0; z < 3; z++) e.place("Track - Straight", 0, z);
        e.select("Train");
        click(0.05f, 1.1f);
    }

    /// <summary>Points the mouse at a spot of the editor plane, as the top-down camera sees it.</summary>
    public static void mouseAt(float x, float z) { Input.mousePosition = new Vector3(640 + x * 72, 360 + z * 72, 0); }

    public static void click(float x, float z, int button = 0)
    {
        mouseAt(x, z);
        foreach (var pressed in new[] { true, false }) { frames(1); Input.Set(button, pressed); }
        frames(1);
    }

    /// <summary>Clicks a UI button as the event system does, so a disabled button does nothing.</summary>
    public static void press(Component button) { button.GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null)); }

    /// <summary>Presses the piece's tab and its button in the palette, unless the piece is already selected.</summary>
    public static void select(this EditorScene e, string name, bool flipped = false)
    {
        var p = piece(name);
        if (e.input.SelectedPiece == p) return;
        press(e.tabs.GetComponentsInChildren<PieceTabUI>().First(t => t.type == p.type));
        press(e.buttons.GetComponentsInChildren<PieceButtonUI>().First(b => b.piece == p && b.flipped == flipped));
    }

    /// <summary>Selects a piece and clicks it into place (a little inside the grid cell at x, z).</summary>
    public static PieceInstance place(this EditorScene e, string name, float x, float z)
    {
        e.select(name);
        click(x + 0.1f, z + 0.1f);
        return e.level.placedPieces.LastOrDefault();
    }
    #endregion
}
