using System.IO;
using System.Linq;
using LevelEditor;
using UnityEngine;
using Xunit;

/// <summary>The level editor (issue 5): each test builds what the "Editor" scene holds (Game.editor).</summary>
public class Issue5Tests
{
    public Issue5Tests()
    {
        Game.reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString());
    }

    [Fact]
    public void theEditorStartsANewLevelAndTheNextStartResumesTheAutosavedOne()
    {
        var editor = Game.editor();
        Game.frames(1);
        Assert.Same(Themes.themes[0], editor.level.theme);
        Assert.Equal(100, editor.level.properties.passengerTarget);
        Assert.Equal(200, editor.level.properties.timeLimit);
        Assert.NotNull(GameObject.Find("grass island (Clone)"));
        editor.level.placePiece(new PieceInstance(Game.piece("Track - Straight")) { position = new Vector3(1, 0, 2), rotation = 90 });

        Game.load("Test");
        editor = Game.editor();
        Game.seconds(0.2f);
        var resumed = editor.level.placedPieces.Single();
        Assert.Equal(new Vector3(1, 0, 2), resumed.position);
        Assert.Equal(90, resumed.rotation);
        Assert.Same(resumed, editor.tracks.tuples.Single().editorInstance);
    }

    static bool errorCursor(Game.EditorScene editor) { return editor.input.GetComponent<EditorCursor>().hasCursorObject(true); }

    [Fact]
    public void thePalettePicksAPieceThatTheMousePlacesTurnsAndJoins()
    {
        var editor = Game.editor();
        Game.frames(1);
        var buttons = editor.buttons.GetComponentsInChildren<PieceButtonUI>(true);
        Assert.Equal(Game.pieces.Length + 1, buttons.Length);
        var snowman = buttons.Single(b => b.piece.name == "Snowman");
        Assert.False(snowman.button.enabled);
        snowman.GetComponent<MouseoverText>().OnPointerEnter(null);
        Assert.Equal("Locked", editor.mouseover.GetComponent<UnityEngine.UI.Text>().text);
        buttons.Single(b => b.flipped).GetComponent<MouseoverText>().OnPointerEnter(null);
        Assert.Equal("Track - Switch (flipped)", editor.mouseover.GetComponent<UnityEngine.UI.Text>().text);

        editor.line();
        var train = editor.level.placedPieces.Last();
        Assert.Equal(Game.piece("Train"), train.piece);
        Assert.True(Vector3.Distance(new Vector3(0.05f, 0, 1.1f), train.position) < 0.01f);
        Assert.Same(editor.level.placedPieces[1], train.wagonProperties.trainConnectionTrack);
        for (int z = 0; z < 3; z++) Assert.Equal(new Vector3(0, 0, z), editor.level.placedPieces[z].position);
        editor.select("Track - Straight");
        Game.mouseAt(0.1f, 0.6f);
        Game.frames(1);
        Assert.True(errorCursor(editor));
        Game.click(3, 0, 1);
        var turned = editor.place("Track - Straight", 3, 0);
        Assert.Equal(90, turned.rotation);
        Game.frames(10);
        Assert.Equal(4, editor.indicators.transform.childCount);

        editor.select("Car");
        Game.mouseAt(0.05f, 1.1f);
        Game.frames(1);
        Assert.True(errorCursor(editor));
        editor.select("Train");
        Game.mouseAt(5, 5);
        Game.frames(1);
        Assert.True(errorCursor(editor));
    }

    [Fact]
    public void straightsAreRefusedWhereTheyOverlapAlongTheirOwnAxisOnly()
    {
        var editor = Game.editor();
        Game.frames(1);
        editor.select("Track - Straight");
        Game.click(0, 0, 1);
        editor.place("Track - Straight", 0, 0);
        Assert.Equal(90, editor.place("Track - Straight", 0, 0.5f).rotation);
        Game.click(3, 0, 1);
        Assert.Equal(0, editor.place("Track - Straight", 3, 0).rotation);
        Assert.Equal(3, editor.level.placedPieces.Count);

        var placement = Object.FindObjectOfType<TrackPlacement>();
        var straight = Game.piece("Track - Straight");
        Assert.False(placement.canPlaceTrack(straight, new Vector3(0.5f, 0, 0), 90, false));
        Assert.False(placement.canPlaceTrack(straight, new Vector3(3, 0, 0.5f), 0, false));
        Assert.True(placement.canPlaceTrack(straight, new Vector3(3.5f, 0, 0), 0, false));
        Assert.True(placement.canPlaceTrack(straight, new Vector3(1, 0, 0), 90, false));
    }

    [Fact]
    public void theBulldozerRemovesThePieceUnderTheMouseAndWhatStandsOnIt()
    {
        var editor = Game.editor();
        Game.frames(1);
        editor.line();
        for (int z = 0; z < 3; z++) editor.place("Road", 2, z);
        editor.select("Car");
        Game.click(2.05f, 1.1f);
        Assert.Equal(8, editor.level.placedPieces.Count);

        editor.ui.deleteButtonPressed();
        Game.click(0.05f, 1.4f);
        Game.click(2.05f, 1.4f);
        Assert.Equal(new[] { "Track - Straight", "Track - Straight", "Road", "Road" }, editor.level.placedPieces.Select(p => p.piece.name));
        Assert.Equal(new[] { 0f, 2f, 0f, 2f }, editor.level.placedPieces.Select(p => p.position.z));
        Game.seconds(0.2f);
        Assert.Equal(4, editor.tracks.tuples.Count);
    }

    [Fact]
    public void aClickOnAStationOpensItsEditorWhoseButtonsSetItsTypes()
    {
        var editor = Game.editor();
        Game.frames(1);
        var station = editor.place("Station", 1, 1);
        Game.press(editor.buttons.GetComponentsInChildren<PieceButtonUI>().Single(b => b.piece.name == "Station"));
        Game.click(1.1f, 1.1f);
        Assert.True(editor.station.gameObject.activeSelf);
        var buttons = editor.station.GetComponentsInChildren<UnityEngine.UI.Button>();
        buttons[2].onClick.Invoke();
        buttons[5].onClick.Invoke();
        buttons[4].onClick.Invoke();
        Assert.Equal(2, station.stationProperties.type);
        Assert.True(station.stationProperties.generateType1);
        Assert.False(station.stationProperties.generateType0);
        Assert.Equal("Type 2", station.gameObject.GetComponentInChildren<Renderer>().sharedMaterials[1].name);
        Assert.Equal(new[] { 0.6f, 0.6f, 1, 0.6f, 0.6f, 1, 0.6f, 0.6f }, buttons.Select(b => b.GetComponent<UnityEngine.UI.Image>().color.a));

        Game.click(4, 4);
        Game.seconds(1);
        Assert.False(editor.station.gameObject.activeSelf);
    }

    [Fact]
    public void theSavePanelSavesUnderTheTypedNameAndTheEditorLoadsItBack()
    {
        var editor = Game.editor();
        Game.frames(1);
        editor.line();
        editor.place("Station", 1, 1).stationProperties.type = 3;
        editor.ui.saveButtonPressed();
        Game.frames(1);
        Assert.False(editor.toolbar.activeSelf);
        var field = editor.save.GetComponentInChildren<UnityEngine.UI.InputField>();
        var result = editor.save.GetComponent<UnityEngine.UI.Text>();
        editor.save.saveButtonPressed();
        Assert.Equal("Please type in level name", result.text);
        field.text = "Hill line";
        editor.save.saveButtonPressed();
        var path = IO.getPathForFilename("Hill line");
        Assert.Equal("Level saved at " + path, result.text);
        editor.save.backButtonPressed();
        Game.seconds(1);
        Assert.True(editor.toolbar.activeSelf);
        Assert.False(editor.save.gameObject.activeSelf);

        editor.ui.newLevelButtonPressed();
        Game.frames(1);
        Assert.Empty(editor.level.placedPieces);
        editor.autoSave.autosaveInterval = 1;
        editor.ui.loadLevel(path);
        Game.seconds(1.1f);
        Assert.False(IO.doesPathExist(IO.getPathForFilename("_autosave1")));
        var loaded = editor.level.placedPieces;
        Assert.Equal("Hill line", editor.level.properties.name);
        Assert.Equal(new[] { 0f, 1f, 2f, 1.1f, 1f }, loaded.Select(p => Mathf.Round(p.position.z * 10) / 10));
        Assert.Same(loaded[1], loaded[3].wagonProperties.trainConnectionTrack);
        Assert.Equal(3, loaded[4].stationProperties.type);
        Assert.Equal(5, editor.tracks.tuples.Count);

        Game.seconds(1);
        Assert.True(IO.doesPathExist(IO.getPathForFilename("_autosave1")));
        Game.seconds(1);
        Assert.False(IO.doesPathExist(IO.getPathForFilename("_autosave2")));
        Game.load("Test");
        editor = Game.editor();
        editor.autoSave.autosaveInterval = 1;
        Game.frames(1);
        Assert.Equal(5, editor.level.placedPieces.Count);
        editor.place("Station", 3, 3);
        Game.seconds(1.1f);
        Assert.True(IO.doesPathExist(IO.getPathForFilename("_autosave2")));
    }
}
