/*
 * Tests the settings popup and scene, the language screen and parser, the visual settings, the
 * about scene and the login screen. Each test builds the objects a scene would hold by hand:
 * components go onto inactive objects, their private fields are set by name through Game.set, and
 * only then is the object activated, so Awake and OnEnable see finished fields. Results are read
 * from labels, from saved data after Game.restart, from Unity settings and from the active scene's
 * name. The loaded language is cleared around every test, and the screen is put back to 1280 by
 * 720 windowed afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using SettingId = VisualSettingsPanel.SettingId;

public class SettingsLanguagesAboutAndLoginTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test and calls Dispose after it, so both ends of every test
    /// see no loaded language.
    /// </summary>
    public SettingsLanguagesAboutAndLoginTests() { Game.reset(); forgetLanguage(); }

    public void Dispose()
    {
        forgetLanguage();
        // The visual settings test switches to 1920 by 1080 and fullscreen, so this puts the
        // screen back for the tests that follow.
        Screen.SetResolution(1280, 720, false);
    }

    #region Building

    /// <summary>A new object holding the component; inactive ones wait for their fields before they wake.</summary>
    static T add<T>(string name, Component parent = null, bool active = true) where T : Component
    {
        // SetActive comes before AddComponent: on an inactive object the new component runs
        // neither Awake nor OnEnable until it is activated; worldPositionStays false keeps the
        // local transform.
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // GetComponent first because some types, such as Transform, already exist on every new
        // object and can't be added twice.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static Text label(string name, Component parent) { return add<Text>(name, parent); }

    /// <summary>A Pop as a scene sets it: a pop in, a pop out and its event.</summary>
    static Pop pop(Component on, bool disablesWhenOut = false)
    {
        var pop = on.gameObject.AddComponent<Pop>();
        // The curves rise from 0 to 1 and fall from 1 to 0 over one unit of time.
        Game.set(pop, "curve", AnimationCurve.Linear(0, 0, 1, 1));
        Game.set(pop, "inverseCurve", AnimationCurve.Linear(0, 1, 1, 0));
        Game.set(pop, "onPop", new UnityEvent());
        // The trigger's enum type comes from the field's current value and OnEnable is parsed from
        // it, so this code never names that type.
        if (disablesWhenOut) Game.set(pop, "trigger", Enum.Parse(Game.get(pop, "trigger").GetType(), "OnEnable"));
        return pop;
    }

    /// <summary>The level select camera: a pivot, the camera with its input and post-processing, the event system.</summary>
    static GameObject levelCamera()
    {
        add<EventSystem>("EventSystem");
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(PostProcessingBehaviour), typeof(InputHandler));
        // The camera sits under a Pivot and carries the MainCamera tag so Camera.main finds it.
        camera.transform.SetParent(new GameObject("Pivot").transform, false);
        camera.tag = "MainCamera";
        camera.AddComponent<CameraHandler>();
        return camera;
    }

    /// <summary>
    /// One frame lets a scene load started by the code under test take effect before the active
    /// scene's name is read.
    /// </summary>
    static string scene() { Game.frames(1); return SceneManager.GetActiveScene().name; }

    static string log(Action action)
    {
        // Console output goes to a StringWriter; finally puts the old writer back even when the
        // action throws.
        var console = Console.Out;
        var written = new StringWriter();
        Console.SetOut(written);
        try { action(); } finally { Console.SetOut(console); }
        return written.ToString();
    }

    /// <summary>Forgets the loaded language, as a new start of the game does.</summary>
    static void forgetLanguage()
    {
        // Clears LocalizationManager's private static instance by reflection, so the next get()
        // builds it again from saved data.
        typeof(LocalizationManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    #endregion

    [Fact]
    public void theSettingsPopupCyclesSoundShowsTheFlagAndResetsDataAfterACountdown()
    {
        // German is saved as the language and 100 coins are added; the reset countdown must leave
        // them until it ends.
        Data.data().setLanguage(SystemLanguage.German);
        Data.data().changeCoins(100);
        levelCamera();
        var music = add<AudioSource>("Music");
        music.tag = "Music";
        var german = new Sprite();
        var languages = add<LanguageScreen>("Languages", active: false);
        // The language screen only needs the German choice with its flag, which the popup then
        // shows.
        Game.set(languages, "choices", new[] { new LanguageScreen.LanguageChoice { language = SystemLanguage.German, languageId = "de", flag = german } });

        var reset = add<PopupMessage>("Reset data", active: false);
        Game.set(reset, "pop", pop(add<Transform>("Pop", reset)));
        Game.set(reset, "fade", reset.gameObject.AddComponent<Fade>());
        var accept = label("Accept", reset);
        accept.gameObject.AddComponent<Button>().onClick.AddListener(reset.accept);
        Game.set(reset, "acceptLabel", accept);
        reset.onAccept = new UnityEvent();
        reset.onClose = new UnityEvent();

        var popup = add<SettingsPopup>("Settings popup", active: false);
        var sound = label("Sound", popup);
        var flag = add<Image>("Flag", popup);
        Game.set(popup, "soundValue", sound);
        Game.set(popup, "languageFlag", flag);
        Game.set(popup, "resetDataPopup", reset);
        Game.set(popup, "changeScene", add<ChangeScene>("Change scene"));
        Game.set(popup, "languageScreen", languages);
        // Activated once its fields are set; after one frame it has hidden itself and shows the
        // flag and the On sound setting.
        popup.gameObject.SetActive(true);
        Game.frames(1);

        Assert.False(popup.gameObject.activeSelf);
        Assert.Same(german, flag.sprite);
        Assert.Equal("On", sound.text);
        popup.toggle();
        Assert.True(popup.gameObject.activeSelf);
        // Each updateSoundSetting call moves one step from On: No music, Off, then On again. Only
        // Off pauses the AudioListener, only On keeps the music source enabled, and each step is
        // saved as the setting's number.
        var cycle = new[] { (Preferences.SoundSetting.noMusic, "No music"), (Preferences.SoundSetting.off, "Off"), (Preferences.SoundSetting.on, "On") };
        foreach (var (setting, text) in cycle)
        {
            popup.updateSoundSetting();
            Assert.Equal(text, sound.text);
            Assert.Equal(setting == Preferences.SoundSetting.off, AudioListener.pause);
            Assert.Equal(setting == Preferences.SoundSetting.on, music.enabled);
            Assert.Equal((int)setting, Game.restart().getSaveFile().soundsEnabled);
        }

        // The reset popup counts down from 5 and ignores Accept meanwhile: at 4.5 seconds it reads
        // 1 and coins are still 100; a second later it reads Reset, and pressing then clears data
        // and opens the Wait scene.
        popup.showResetData();
        Game.frames(1);
        Assert.Equal("5", accept.text);
        Game.press(accept);
        Game.seconds(4.5f);
        Assert.Equal("1", accept.text);
        Game.press(accept);
        Assert.Equal(100, Data.data().loadCoins());
        Game.seconds(1);
        Assert.Equal("Reset", accept.text);
        Game.press(accept);
        Assert.Equal("Wait", scene());
        Assert.Equal(0, Game.restart().loadCoins());
        // quitGame writes Quit to the console, caught here through log.
        Assert.Contains("Quit", log(popup.quitGame));
    }

    [Fact]
    public void theSettingsSceneTogglesColourBlindnessAndTheDialogClearsProgress()
    {
        // Standard materials coloured blue and yellow; type3 takes the colour of one of them as
        // colour blindness changes.
        Material purple = new Material(Shader.Find("Standard")) { color = Color.blue }, orange = new Material(Shader.Find("Standard")) { color = Color.yellow };
        var type3 = new Material(Shader.Find("Standard"));
        var control = add<SettingsSceneControl>("Settings", active: false);
        var colorblind = label("Colour blind", control);
        var colorblind2 = label("Colour blind 2", control);
        Game.set(control, "colorblindSetting", colorblind);
        Game.set(control, "colorblindSetting2", colorblind2);
        Game.set(control, "purpleMaterial", purple);
        Game.set(control, "orangeMaterial", orange);
        Game.set(control, "type3Material", type3);
        // Four text fields come from LocalizedLabel objects keyed to one existing string; three
        // more are plain objects whose activity the scene sets.
        foreach (var field in new[] { "removeAdsTitle", "removeAdsSubtitle", "buyEverythingTitle", "buyEverythingSubtitle" })
            Game.set(control, field, Game.set(add<LocalizedLabel>(field, control), "key", "settings sounds on").GetComponent<Text>());
        foreach (var field in new[] { "closeButton", "touchSettings", "tvSettings" })
            Game.set(control, field, new GameObject(field));
        control.gameObject.SetActive(true);
        Game.frames(1);

        // Colour blindness starts off and type3 has purple's colour; the TV settings object stays
        // active and the touch settings one can no longer be found, as GameObject.Find skips
        // inactive and destroyed objects.
        Assert.Equal("Off", colorblind.text);
        Assert.Equal(purple.color, type3.color);
        Assert.True(GameObject.Find("tvSettings").activeSelf);
        Assert.Null(GameObject.Find("touchSettings"));
        // Toggling writes On, gives type3 orange's colour and saves the flag.
        control.toggleColorblind();
        Assert.Equal("On", colorblind2.text);
        Assert.Equal(orange.color, type3.color);
        Assert.True(Game.restart().getSaveFile().colorblind);
        // getCoins raises the coins to 1000 and resetAllData takes them back to 0.
        control.getCoins();
        Assert.Equal(1000, Data.data().loadCoins());
        control.resetAllData();
        Assert.Equal(0, Data.data().loadCoins());

        var dialog = add<SettingsDialog>("Settings dialog");
        var fade = dialog.gameObject.AddComponent<Fade>();
        // Closing fades the dialog's CanvasGroup to 0 within a second.
        dialog.closeSettings();
        Game.seconds(1);
        Assert.Equal(0, fade.GetComponent<CanvasGroup>().alpha);
        Data.data().changeCoins(50);
        Data.data().setRating(new LevelId(WorldId.tutorialWorld, 1), Rating.threeStars);
        // clearProgress opens level select and clears coins and ratings: the three-star tutorial
        // rating reads as not completed after a restart.
        dialog.clearProgress();
        Assert.Equal("Level select", scene());
        Assert.Equal(0, Data.data().loadCoins());
        Assert.Equal(Rating.notCompleted, Game.restart().getRating(new LevelId(WorldId.tutorialWorld, 1)));
        // gainCoins gives 1000 and also opens level select.
        dialog.gainCoins();
        Assert.Equal("Level select", scene());
        Assert.Equal(1000, Data.data().loadCoins());
        // Each action paired with the scene it must open; scene() waits one frame before reading
        // the name.
        foreach (var (press, name) in new (Action, string)[] { (dialog.freeGift, "Gift"), (dialog.intro, "Intro"), (control.outro, "Outro"), (control.replayIntro, "Intro"), (control.goToLevelSelect, "Level select") })
        {
            press();
            Assert.Equal(name, scene());
        }
    }

    [Fact]
    public void aLanguageButtonSwitchesTheLanguageWhichTheNextStartKeeps()
    {
        // Thirteen languages, each with the id its strings are loaded under.
        var codes = new[] { (SystemLanguage.English, "en"), (SystemLanguage.Danish, "da"), (SystemLanguage.Japanese, "ja"), (SystemLanguage.German, "de"),
            (SystemLanguage.Spanish, "es"), (SystemLanguage.French, "fr"), (SystemLanguage.Italian, "it"), (SystemLanguage.Korean, "ko"), (SystemLanguage.Portuguese, "pt"),
            (SystemLanguage.Russian, "ru"), (SystemLanguage.Chinese, "zh"), (SystemLanguage.ChineseTraditional, "zh-trad"), (SystemLanguage.Dutch, "nl") };
        var screen = add<LanguageScreen>("Languages", active: false);
        var prototype = add<LanguageButton>("Language", screen);
        Game.set(prototype, "button", prototype.gameObject.AddComponent<Button>());
        Game.set(prototype, "title", label("Title", prototype));
        Game.set(prototype, "subtitle", label("Subtitle", prototype));
        Game.set(prototype, "flag", add<Image>("Flag", prototype));
        // The screen makes its buttons from the prototype; the count must match the choices.
        Game.set(screen, "prototype", prototype);
        Game.set(screen, "changeScene", add<ChangeScene>("Change scene"));
        Game.set(screen, "choices", codes.Select(c => new LanguageScreen.LanguageChoice { language = c.Item1, languageId = c.Item2 }).ToArray());
        screen.gameObject.SetActive(true);
        Game.frames(1);

        var buttons = screen.GetComponentsInChildren<LanguageButton>();
        var titles = buttons.Select(b => b.GetComponentsInChildren<Text>().Select(t => t.text).ToArray()).ToArray();
        Assert.Equal(codes.Length, buttons.Length);
        // No button has a null text, and each shows the English name of its language first and its
        // native name second.
        Assert.All(titles, t => Assert.DoesNotContain(null, t));
        Assert.Equal(new[] { "German", "Deutsch" }, titles[3]);
        Assert.Equal(new[] { "Russian", "РУССКИЙ" }, titles[9]);
        // Pressing German opens level select with German loaded; localized() gives null for a
        // missing key, while a LocalizedLabel with that key shows the key itself.
        Game.press(buttons[3]);
        Assert.Equal("Level select", scene());
        Assert.Equal("Deutsch", "settings language de".localized());
        Assert.Equal("No music", "settings sounds no music".localized());
        Assert.Null("no such key".localized());
        var labels = new[] { "settings language de", "no such key" }.Select(key => Game.set(add<LocalizedLabel>(key, active: false), "key", key)).ToArray();
        foreach (var l in labels) l.gameObject.SetActive(true);
        Game.frames(1);
        Assert.Equal(new[] { "Deutsch", "no such key" }, labels.Select(l => l.GetComponent<Text>().text));

        // After a restart with the instance cleared, the saved German is loaded again.
        Game.restart();
        forgetLanguage();
        Assert.Equal(SystemLanguage.German, LocalizationManager.get().getCurrentLocalization().language);

        // A comment end before a comment start on one line: the comment runs on to the next line.
        Resources.Register("comments", new TextAsset("\"smile\" \"*/:)\" /* note\n*/\"wink\" \";)\""));
        // The parser is found by name through reflection and run on a worker thread; Wait with
        // 5000 ms turns a parser that never finishes into a failed test instead of a hung run.
        var parse = System.Threading.Tasks.Task.Run(() => (Localization)typeof(Localization).Assembly.GetType("LocalizationParser")
            .GetMethod("parseLanguageFile").Invoke(null, new object[] { "comments", SystemLanguage.English }));
        Assert.True(parse.Wait(5000));
        Assert.Equal(new[] { "*/:)", ";)" }, new[] { "smile", "wink" }.Select(parse.Result.localizedString));
    }

    [Fact]
    public void visualSettingsCycleAreSavedAppliedAndKeptForLaterScenes()
    {
        // The depth texture mode is set first, so the check below shows that the settings turned
        // it off.
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(PostProcessingBehaviour));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
        var purple = new Material(Shader.Find("Standard"));
        Game.set(camera.AddComponent<ChangeGraphicsSettings>(), "purpleMaterial", purple);
        var screen = add<VisualSettingsScreen>("Visual settings", active: false);
        screen.gameObject.AddComponent<ChangeScene>();
        var general = add<Transform>("General", screen);
        var panel = add<VisualSettingsPanel>("Panel", general);
        var template = add<VisualSettingButton>("Setting", panel);
        Game.set(template, "titleLabel", label("Title", template));
        Game.set(template, "valueLabel", label("Value", template));
        Game.set(template, "button", template.gameObject.AddComponent<Button>());
        // Motion blur is left out; every other id gets one enabled entry and a value slot, and the
        // panel makes one button per entry from the template.
        var ids = ((SettingId[])Enum.GetValues(typeof(SettingId))).Where(id => id != SettingId.motionBlur).ToArray();
        Game.set(panel, "settings", ids.Select(id => new VisualSettingsPanel.Setting { settingId = id, title = id.ToString(), explanation = "", enabled = true }).ToArray());
        Game.set(panel, "settingValues", ids.Select(id => new VisualSettingsPanel.SettingAndValue { setting = id }).ToArray());
        Game.set(panel, "defaultPostProcessingProfile", ScriptableObject.CreateInstance<PostProcessingProfile>());
        Game.set(panel, "settingsScreen", screen);
        var resolutions = add<ResolutionScreen>("Resolutions", screen, active: false);
        var prototype = add<Button>("Resolution", resolutions);
        label("Label", prototype);
        Game.set(resolutions, "settingsScreen", screen);
        Game.set(resolutions, "prototype", prototype);
        Game.set(screen, "panel", panel);
        Game.set(screen, "generalSettings", general.gameObject);
        Game.set(screen, "resolutionSettings", resolutions.gameObject);
        screen.gameObject.SetActive(true);
        // Three frames let the screen build its buttons and apply the loaded settings.
        Game.frames(3);

        // button finds a setting's button by id; value reads its second Text, the value label.
        Func<SettingId, VisualSettingButton> button = id => panel.GetComponentsInChildren<VisualSettingButton>().Single(b => b.id == (int)id);
        Func<SettingId, string> value = id => button(id).GetComponentsInChildren<Text>()[1].text;
        Assert.Equal(ids.Length, panel.transform.childCount);
        Assert.Equal(DepthTextureMode.None, camera.GetComponent<Camera>().depthTextureMode);
        Assert.Equal("Medium", value(SettingId.shadowResolution));
        // One press each moves antialias, vsync, ambient occlusion, colour blindness and
        // fullscreen one step; three presses take shadows from Medium to None.
        foreach (var id in new[] { SettingId.antialias, SettingId.vsync, SettingId.ambientOcclusion, SettingId.colorblind, SettingId.fullscreen })
            Game.press(button(id));
        for (int i = 0; i < 3; i++) Game.press(button(SettingId.shadowResolution));
        Game.frames(3);
        Assert.Equal("None", value(SettingId.shadowResolution));
        Assert.Equal("30 Hz", value(SettingId.vsync));
        // Saved after a restart: medium antialias, every-second-frame vsync, shadows off, ambient
        // occlusion and colour blindness on. Applied: the default FXAA preset, ambient occlusion
        // on, a vSyncCount of 2, no shadows, fullscreen and a new purple colour.
        var saved = Game.restart().getSaveFile().graphics;
        Assert.Equal((GraphicsSettings.AntialiasSetting.medium, GraphicsSettings.VSyncSetting.everySecondFrame, GraphicsSettings.ShadowSetting.off, true, true),
            (saved.antialias, saved.vsync, saved.shadows, saved.ambientOcclusionOn, saved.colorblind));
        var profile = camera.GetComponent<PostProcessingBehaviour>().profile;
        Assert.Equal(AntialiasingModel.FxaaPreset.Default, profile.antialiasing.settings.fxaaSettings.preset);
        Assert.True(profile.ambientOcclusion.enabled);
        Assert.Equal((2, ShadowQuality.Disable, true), (QualitySettings.vSyncCount, QualitySettings.shadows, Screen.fullScreen));
        Assert.Equal(new Color(0.34509805f, 0.06666667f, 0.4117647f), purple.color);

        // The resolution button swaps the general settings for a list with one button per screen
        // resolution; picking 1920 x 1080 returns to the general settings, shows and applies the
        // choice and saves its height.
        Game.press(button(SettingId.resolution));
        Game.frames(1);
        Assert.False(general.gameObject.activeSelf);
        var choices = resolutions.GetComponentsInChildren<Button>();
        Assert.Equal(Screen.resolutions.Length, choices.Length);
        Game.press(choices.Single(b => b.GetComponentInChildren<Text>().text == "1920 x 1080"));
        Assert.True(general.gameObject.activeSelf);
        Assert.Equal("1920 x 1080", value(SettingId.resolution));
        Assert.Equal(1920, Screen.width);
        Assert.Equal(1080, Game.restart().getSaveFile().graphics.resolution.height);

        // applyAndReturn opens level select, and a camera built there gets the same
        // post-processing profile object.
        screen.applyAndReturn();
        Assert.Equal("Level select", scene());
        Assert.Same(profile, levelCamera().GetComponent<PostProcessingBehaviour>().profile);
    }

    [Fact]
    public void aboutShowsTheTotalFatalitiesAndTheVersion()
    {
        Data.data().addFatalities(12);
        var about = add<AboutSceneController>("About", active: false);
        Text fatalities = label("Fatalities", about), version = label("Version", about);
        Game.set(about, "fatalitiesLabel", fatalities);
        Game.set(about, "buildNoLabel", version);
        about.gameObject.SetActive(true);
        Game.frames(1);
        // The label shows the 12 fatalities added above; the version label joins the app version
        // and the build GUID.
        Assert.Equal("Total fatalities: 12", fatalities.text);
        Assert.Equal(Application.version + " (" + Application.buildGUID + ")", version.text);
    }

    [Fact]
    public void signUpAndLogInKeepTheTokenOrShowWhyTheServerRefused()
    {
        var server = add<Server>("Server");
        var login = add<LoginScreen>("Log in", active: false);
        // disablesWhenOut sets the login pop's trigger to OnEnable; the answers below read whether
        // the screen is still open after a request.
        pop(login, disablesWhenOut: true);
        Text user = label("User", login), password = label("Password", login);
        var error = add<ErrorPopup>("Error", active: false);
        pop(error);
        Game.set(error, "messageText", label("Message", error));
        Game.set(login, "server", server);
        Game.set(login, "emailText", label("Email", login));
        Game.set(login, "usernameText", user);
        Game.set(login, "passwordText", password);
        Game.set(login, "errorPopup", error);
        login.gameObject.SetActive(true);
        // answer sends a request, waits a second and returns the error popup's text if it shows,
        // else open or closed for the login screen.
        Func<Action, string> answer = send =>
        {
            send();
            Game.seconds(1);
            return error.gameObject.activeSelf ? error.GetComponentInChildren<Text>().text : login.gameObject.activeSelf ? "open" : "closed";
        };

        user.text = "ann";
        password.text = "secret";
        // A new sign-up closes the screen and stores a token; the same name again is refused as
        // taken.
        Assert.Equal("closed", answer(login.signUp));
        var token = server.authToken;
        Assert.NotNull(token);
        login.gameObject.SetActive(true);
        Assert.Equal("Username already taken", answer(login.signUp));
        // The error popup is hidden by hand so the next answer can't read an old message.
        error.gameObject.SetActive(false);
        password.text = "wrong";
        Assert.Equal("Wrong username or password", answer(login.logIn));
        error.gameObject.SetActive(false);
        password.text = "secret";
        // Logging in with the right password closes the screen and stores a token other than the
        // one from sign-up.
        Assert.Equal("closed", answer(login.logIn));
        Assert.NotEqual(token, server.authToken);
    }
}
