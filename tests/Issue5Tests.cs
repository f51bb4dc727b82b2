/*
 * Drives the level editor end to end: each test opens the editor scene through the static Game
 * helpers and works it with simulated mouse clicks, key presses and button calls. It lets frames
 * or seconds pass, then checks the level's placed pieces, its track list and the UI objects. The
 * constructor gives every test a fresh game state and its own empty save folder, so levels and
 * autosaves written by one test cannot reach another. Time only moves when a test calls frames or
 * seconds, so checks on fades, autosaves and rebuilt track lists come after such a wait.
 */
using System.IO;
using System.Linq;
using LevelEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>The level e (issue 5): each test builds what the "Editor" scene holds (e).</summary>
public class Issue5Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test: the shared game
    /// state is reset and persistent data goes to a folder under the temp path named by a new GUID.
    /// </summary>
    public Issue5Tests()
    {
        reset();
        // The folder is new and empty, so the first editor() call in a test finds no autosave and
        // opens a new level, which the default checks in the first test rely on.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString());
    }

    [Fact]
    public void theEditorStartsANewLevelAndTheNextStartResumesTheAutosavedOne()
    {
        // A new level takes the first theme, a passenger target of 100 and a time limit of 200,
        // and spawns the grass island of that theme.
        var e = editor();
        Assert.Same(Themes.themes[0], e.level.theme);
        Assert.Equal(100, e.level.properties.passengerTarget);
        Assert.Equal(200, e.level.properties.timeLimit);
        Assert.NotNull(GameObject.Find("grass island (Clone)"));
        // The straight goes in through the level model, not the mouse; leaving and reopening the
        // editor must bring it back from the autosave.
        e.level.placePiece(new PieceInstance(piece("Track - Straight")) { position = new Vector3(1, 0, 2), rotation = 90 });

        // Loading another scene and calling editor() again resumes the autosaved level instead of
        // starting a new one; the 0.2 seconds let the track list be rebuilt before it is checked.
        load("Test");
        e = editor();
        seconds(0.2f);
        var resumed = e.level.placedPieces.Single();
        Assert.Equal(new Vector3(1, 0, 2), resumed.position);
        // Same, not Equal: the resumed piece and the track list entry must be one object.
        Assert.Same(resumed, e.tracks.tuples.Single().editorInstance);
    }

    /// <summary>
    /// Holds every given key down for one frame, then releases them all for one frame, so
    /// combinations such as LeftControl with P are seen as pressed together and each key is up
    /// again before the next call.
    /// </summary>
    static void keys(params KeyCode[] keys)
    {
        foreach (var key in keys) Input.Set(key, true);
        frames(1);
        foreach (var key in keys) Input.Set(key, false);
        frames(1);
    }

    /// <summary>
    /// Asks the EditorCursor on the editor's input object whether it holds a cursor object for the
    /// true flag; the tests check it after hovering where a placement has to be refused.
    /// </summary>
    static bool errorCursor(EditorScene e) { return e.input.GetComponent<EditorCursor>().hasCursorObject(true); }

    [Fact]
    public void thePalettePicksAPieceThatTheMousePlacesTurnsAndJoins()
    {
        var e = editor();
        var buttons = e.buttons.GetComponentsInChildren<PieceButtonUI>(true);
        // One palette button per piece plus one more, the flipped switch that the flipped flag
        // picks out below; the true argument also counts inactive buttons.
        Assert.Equal(pieces.Length + 1, buttons.Length);
        var snowman = buttons.Single(b => b.piece.name == "Snowman");
        // The snowman is locked: its button is disabled and hovering it shows Locked instead of
        // its name.
        Assert.False(snowman.button.enabled);
        snowman.GetComponent<MouseoverText>().OnPointerEnter(null);
        Assert.Equal("Locked", e.mouseover.GetComponent<Text>().text);
        buttons.Single(b => b.flipped).GetComponent<MouseoverText>().OnPointerEnter(null);
        Assert.Equal("Track - Switch (flipped)", e.mouseover.GetComponent<Text>().text);

        // line() lays three straights at z 0, 1 and 2 and a train linked to the middle one, at
        // about x 0.05, z 1.1.
        e.line();
        var train = e.level.placedPieces.Last();
        Assert.True(Vector3.Distance(new Vector3(0.05f, 0, 1.1f), train.position) < 0.01f);
        Assert.Same(e.level.placedPieces[1], train.wagonProperties.trainConnectionTrack);
        for (int z = 0; z < 3; z++) Assert.Equal(new Vector3(0, 0, z), e.level.placedPieces[z].position);
        e.select("Track - Straight");
        // A straight hovered at x 0.1, z 0.6 overlaps the line, so one frame later the cursor
        // shows a refusal.
        mouseAt(0.1f, 0.6f);
        frames(1);
        Assert.True(errorCursor(e));
        click(3, 0, 1);
        // The straight placed at x 3, z 0 after the click is turned by 90 degrees.
        var turned = e.place("Track - Straight", 3, 0);
        Assert.Equal(90, turned.rotation);
        frames(10);
        // Ten frames give the indicators time to appear; by then four must sit under the
        // indicators object.
        Assert.Equal(4, e.indicators.transform.childCount);

        e.select("Car");
        // A car on the train's spot is refused, and so is a train at x 5, z 5, away from every
        // track.
        mouseAt(0.05f, 1.1f);
        frames(1);
        Assert.True(errorCursor(e));
        e.select("Train");
        mouseAt(5, 5);
        frames(1);
        Assert.True(errorCursor(e));
    }

    [Fact]
    public void straightsAreRefusedWhereTheyOverlapAlongTheirOwnAxisOnly()
    {
        var e = editor();
        e.select("Track - Straight");
        click(0, 0, 1);
        e.place("Track - Straight", 0, 0);
        // Two straights at x 0, z 0 and 0.5: the second one is turned by 90 degrees, while the one
        // at x 3 keeps rotation 0, leaving three placed pieces.
        Assert.Equal(90, e.place("Track - Straight", 0, 0.5f).rotation);
        click(3, 0, 1);
        Assert.Equal(0, e.place("Track - Straight", 3, 0).rotation);
        Assert.Equal(3, e.level.placedPieces.Count);

        var placement = Object.FindObjectOfType<TrackPlacement>();
        var straight = piece("Track - Straight");
        // With a straight at the origin, a turned straight at x 0.5 is refused but one at x 1 is
        // accepted; with a straight at x 3, one at z 0.5 on the same axis is refused but one at x
        // 3.5 beside it is accepted.
        Assert.False(placement.canPlaceTrack(straight, new Vector3(0.5f, 0, 0), 90, false));
        Assert.False(placement.canPlaceTrack(straight, new Vector3(3, 0, 0.5f), 0, false));
        Assert.True(placement.canPlaceTrack(straight, new Vector3(3.5f, 0, 0), 0, false));
        Assert.True(placement.canPlaceTrack(straight, new Vector3(1, 0, 0), 90, false));
        // Renamed copies of the straight: the x2 one is added to the track list directly, and a
        // Semi half a unit along it is still refused.
        var x2 = Object.Instantiate(straight);
        x2.name = "Track - Straight x2";
        var semi = Object.Instantiate(straight);
        semi.name = "Track - Straight Semi";
        e.tracks.addPiece(new PieceInstance(x2) { position = new Vector3(6, 0, 0) });
        Assert.False(placement.canPlaceTrack(semi, new Vector3(6, 0, 0.5f), 0, false));
    }

    [Fact]
    public void theBulldozerRemovesThePieceUnderTheMouseAndWhatStandsOnIt()
    {
        var e = editor();
        e.line();
        // Three roads at x 2 beside the line and a car clicked onto the middle one: three
        // straights, the train, three roads and the car make 8 pieces.
        for (int z = 0; z < 3; z++) e.place("Road", 2, z);
        e.select("Car");
        click(2.05f, 1.1f);
        Assert.Equal(8, e.level.placedPieces.Count);

        // In delete mode a click removes the piece under the mouse with what stands on it: the
        // middle straight goes with its train and the middle road with its car, so 8 pieces become
        // 4.
        e.ui.deleteButtonPressed();
        click(0.05f, 1.4f);
        click(2.05f, 1.4f);
        Assert.Equal(new[] { "Track - Straight", "Track - Straight", "Road", "Road" }, e.level.placedPieces.Select(p => p.piece.name));
        Assert.Equal(new[] { 0f, 2f, 0f, 2f }, e.level.placedPieces.Select(p => p.position.z));
        // The track list only catches up after the 0.2 seconds, then holds one entry for each of
        // the 4 pieces.
        seconds(0.2f);
        Assert.Equal(4, e.tracks.tuples.Count);
    }

    [Fact]
    public void aClickOnAStationOpensItsEditorWhoseButtonsSetItsTypes()
    {
        var e = editor();
        var station = e.place("Station", 1, 1);
        // With the Station piece selected, a click on the placed station opens the station editor
        // for it.
        press(e.buttons.GetComponentsInChildren<PieceButtonUI>().Single(b => b.piece.name == "Station"));
        click(1.1f, 1.1f);
        Assert.True(e.station.gameObject.activeSelf);
        var buttons = e.station.GetComponentsInChildren<Button>();
        // Pressing buttons 2, 5 and 4 by child order leaves type 2, with type 1 generated and type
        // 0 not; afterwards only buttons 2 and 5 are fully opaque and the rest are dimmed to 0.6
        // alpha.
        buttons[2].onClick.Invoke();
        buttons[5].onClick.Invoke();
        buttons[4].onClick.Invoke();
        Assert.Equal(2, station.stationProperties.type);
        Assert.True(station.stationProperties.generateType1);
        Assert.False(station.stationProperties.generateType0);
        // The station's second material slot shows the chosen type.
        Assert.Equal("Type 2", station.gameObject.GetComponentInChildren<Renderer>().sharedMaterials[1].name);
        Assert.Equal(new[] { 0.6f, 0.6f, 1, 0.6f, 0.6f, 1, 0.6f, 0.6f }, buttons.Select(b => b.GetComponent<Image>().color.a));

        // A click away from the station closes its editor within a second.
        click(4, 4);
        seconds(1);
        Assert.False(e.station.gameObject.activeSelf);
    }

    [Fact]
    public void theSavePanelSavesTheEditorLoadsAndAutosaveRotatesItsSlots()
    {
        var e = editor();
        e.line();
        e.place("Station", 1, 1).stationProperties.type = 3;
        e.ui.saveButtonPressed();
        frames(1);
        var field = e.save.GetComponentInChildren<InputField>();
        var result = e.save.GetComponent<Text>();
        // Saving with an empty name only shows a prompt; with a name the level is written to the
        // path IO builds for that file name, and the message shows that path.
        e.save.saveButtonPressed();
        Assert.Equal("Please type in level name", result.text);
        field.text = "Hill line";
        e.save.saveButtonPressed();
        var path = IO.getPathForFilename("Hill line");
        Assert.Equal("Level saved at " + path, result.text);
        // Back closes the panel and, after its fade, brings the toolbar back.
        e.save.backButtonPressed();
        seconds(1);
        Assert.True(e.toolbar.activeSelf);
        Assert.False(e.save.gameObject.activeSelf);

        e.ui.newLevelButtonPressed();
        frames(1);
        Assert.Empty(e.level.placedPieces);
        // An interval of 1 makes the autosave due every second; right after loading, 1.1 seconds
        // pass without any _autosave1 file.
        e.autoSave.autosaveInterval = 1;
        e.ui.loadLevel(path);
        seconds(1.1f);
        Assert.False(IO.doesPathExist(IO.getPathForFilename("_autosave1")));
        var loaded = e.level.placedPieces;
        Assert.Equal("Hill line", e.level.properties.name);
        // Positions rounded to one decimal: the straights at 0, 1 and 2, the train at 1.1 and the
        // station at 1; the train stays linked to the middle straight and the station keeps type
        // 3.
        Assert.Equal(new[] { 0f, 1f, 2f, 1.1f, 1f }, loaded.Select(p => Mathf.Round(p.position.z * 10) / 10));
        Assert.Same(loaded[1], loaded[3].wagonProperties.trainConnectionTrack);
        Assert.Equal(3, loaded[4].stationProperties.type);
        Assert.Equal(5, e.tracks.tuples.Count);

        // The next second writes _autosave1, and the second after that writes no _autosave2.
        seconds(1);
        Assert.True(IO.doesPathExist(IO.getPathForFilename("_autosave1")));
        seconds(1);
        Assert.False(IO.doesPathExist(IO.getPathForFilename("_autosave2")));
        load("Test");
        // Reopening the editor resumes the five pieces; one more station and 1.1 seconds then fill
        // the _autosave2 slot.
        e = editor(1);
        Assert.Equal(5, e.level.placedPieces.Count);
        e.place("Station", 3, 3);
        seconds(1.1f);
        Assert.True(IO.doesPathExist(IO.getPathForFilename("_autosave2")));
    }

    [Fact]
    public void thePropertiesPanelEditsTheLevelAndItsThemeButLockedThemesRefuse()
    {
        var e = editor();
        // Unlocking the third theme's bundle makes its button usable; the second theme stays
        // locked.
        Data.data().unlockPieceBundle(themes[2]);
        e.ui.propertiesButtonPressed();
        frames(1);
        Assert.False(e.toolbar.activeSelf);
        var fields = e.properties.GetComponentsInChildren<InputField>();
        Assert.Equal(new[] { "", "100", "200" }, fields.Select(f => f.text));
        fields[0].onEndEdit.Invoke("Loop line");
        // Through onEndEdit, -5 is stored as a target of 1 and the non-number ninety leaves the
        // time limit at 200.
        fields[1].onEndEdit.Invoke("-5");
        fields[2].onEndEdit.Invoke("ninety");
        var properties = e.level.properties;
        Assert.Equal("Loop line", properties.name);
        Assert.Equal(1, properties.passengerTarget);
        Assert.Equal(200, properties.timeLimit);

        var themeButtons = e.properties.GetComponentsInChildren<ThemeButtonUI>();
        // The locked second theme is refused and the level keeps the first; the unlocked third is
        // taken, and a frame later its desert island replaces the grass one.
        press(themeButtons[1]);
        Assert.Same(themes[0], e.level.theme);
        press(themeButtons[2]);
        frames(1);
        Assert.Same(themes[2], e.level.theme);
        Assert.Null(GameObject.Find("grass island (Clone)"));
        Assert.NotNull(GameObject.Find("desert island (Clone)"));
        e.properties.backButtonPressed();
        seconds(1);
        Assert.True(e.toolbar.activeSelf);
        Assert.False(e.properties.gameObject.activeSelf);
    }

    [Fact]
    public void playModeRunsTheLevelWithItsRealPiecesAndReturnsToItsEditing()
    {
        var e = editor();
        e.line();
        var station = e.place("Station", 1, 1);
        station.stationProperties.type = 2;
        e.level.properties.name = "Test run";
        e.level.properties.timeLimit = 90;
        e.level.properties.passengerTarget = 30;
        // Play mode runs the level with the game's own components on the editor's objects: the
        // station gets a Station of type 2 and the train is not stopped.
        e.ui.playButtonPressed();
        frames(1);
        var play = Object.FindObjectOfType<LevelController>();
        // get reads the LevelController's fields by name; they hold the editor flag, the name, the
        // time limit and the passenger target set just above.
        Assert.Equal(new object[] { true, "Test run", 90, 30 }, new[] { "levelEditorMode", "levelName", "timeLimit", "passengerGoal" }.Select(f => get(play, f)));
        Assert.Equal(2, station.gameObject.GetComponent<Station>().type);
        Assert.False(e.level.placedPieces[3].gameObject.GetComponentInChildren<Train>().stopped);
        // While playing, the editor's track list is empty.
        Assert.Empty(e.tracks.tuples);
        var music = play.transform.Find("Game canvas/Music").GetComponent<AudioSource>();
        Assert.Equal(themes[0].music, music.clip);
        Assert.True(music.loop && music.isPlaying);
        frames(5);
        Assert.Equal("Test run", play.transform.Find("Game canvas/Intro/Name").GetComponent<Text>().text);

        // Retry builds a new controller in place of the old one, again with the single station;
        // Return removes the controller and, after 0.2 seconds, the Station component, leaving the
        // station at (1, 0, 1) and 5 track list entries.
        play.GetComponentInChildren<GameCanvas>().onRetry();
        frames(2);
        var replay = Object.FindObjectsOfType<LevelController>().Single();
        Assert.NotSame(play, replay);
        Assert.Single((Station[])get(replay, "stations"));
        replay.GetComponentInChildren<GameCanvas>().onReturn();
        seconds(0.2f);
        Assert.Empty(Object.FindObjectsOfType<LevelController>());
        Assert.Null(station.gameObject.GetComponent<Station>());
        Assert.Equal(new Vector3(1, 0, 1), station.gameObject.transform.position);
        Assert.Equal(5, e.tracks.tuples.Count);
    }

    [Fact]
    public void hotkeysTipsGridAndMusicDoTheirPartInTheEditor()
    {
        var e = editor();
        // The object stays inactive while go.add fills each component's fields from its name and
        // value pairs, so none of them wakes up before its fields are set.
        var go = new GameObject("Extras");
        go.SetActive(false);
        var music = go.add<EditorMusic>("audioSource", go.add<AudioSource>(), "editor", e.controller, "musicClips", new[] { new AudioClip { name = "editor music", length = 60 } });
        go.add<Button>().onClick.AddListener(e.ui.playButtonPressed);
        go.add<ButtonHotkey>("key", KeyCode.P, "ctrl", true);
        var tips = new GameObject("Tips");
        tips.add<Fade>("disableOnFadeOut", true);
        tips.add<EditorTipsOverlay>();
        go.add<EnableOnKey>("key", KeyCode.H, "target", tips);
        // DisableOnEnable turns the editor input off while this object is active; destroying the
        // object at the end turns it back on.
        go.add<DisableOnEnable>("toDisable", new MonoBehaviour[] { e.input });
        tips.add<EditorTip>("localizationKey", "level editor open", "textLabel", tips.add<Text>());
        go.add<BuildingGrid>("lineMaterial", new Material(Shader.Find("Lines")));
        go.SetActive(true);
        frames(1);
        Assert.False(e.input.enabled);
        Assert.Equal("Level editor", tips.GetComponent<Text>().text);
        // BuildingGrid creates 1602 child objects, the first line starting at -199.75 on x and z
        // and 0.01 up.
        Assert.Equal(1602, go.transform.childCount);
        Assert.Equal(new Vector3(-199.75f, 0.01f, -199.75f), go.GetComponentInChildren<LineRenderer>().positions[0]);
        Assert.True(music.GetComponent<AudioSource>().isPlaying);

        // H hides the tips; reopened by hand, a click fades them out within a second and records
        // in the save file that the editor was visited.
        keys(KeyCode.H);
        Assert.False(tips.activeSelf);
        tips.SetActive(true);
        tips.GetComponent<EditorTipsOverlay>().clicked();
        seconds(1);
        Assert.False(tips.activeSelf);
        Assert.True(Data.data().getSaveFile().didVisitEditor);

        // P alone does nothing; Ctrl with P fires the play button, which mutes the editor music
        // and hides the toolbar until GameCanvas.onReturn unmutes it and shows the toolbar.
        keys(KeyCode.P);
        Assert.False(music.GetComponent<AudioSource>().mute);
        keys(KeyCode.LeftControl, KeyCode.P);
        Assert.True(music.GetComponent<AudioSource>().mute);
        Assert.False(e.toolbar.activeSelf);
        Object.FindObjectOfType<GameCanvas>().onReturn();
        Assert.False(music.GetComponent<AudioSource>().mute);
        Assert.True(e.toolbar.activeSelf);
        Object.Destroy(go);
        frames(1);
        Assert.True(e.input.enabled);
    }
}
