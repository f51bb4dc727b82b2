/*
 * Settings screen for graphics options. Each setting's current value is kept as a string in
 * settingValues: "true"/"false" for switches, digit strings for levels and "W x H" for resolution.
 * Start loads the values from the save file, clones the post-processing profile, and builds one
 * button per enabled Setting from the first child as a template. It then deletes that template and
 * applies everything. A click cycles that setting's value, writes all values into the save file's
 * graphics, saves, applies them two frames later through ChangeGraphicsSettings, and refreshes the
 * labels.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.PostProcessing;
using Screen = UnityEngine.Screen;

public sealed class VisualSettingsPanel : MonoBehaviour
{
    /// <summary>
    /// An asset cloned at startup, so runtime edits go to the clone and not to this asset.
    /// </summary>
    [SerializeField] private PostProcessingProfile defaultPostProcessingProfile;

    /// <summary>
    /// Rows to show, in button order. Disabled rows get no button but are still applied.
    /// </summary>
    [SerializeField] private Setting[] settings;
    /// <summary>
    /// Needs one entry for every setting written by readSettingsFromSavegame; a missing entry makes
    /// setValueForSetting throw.
    /// </summary>
    [SerializeField] private SettingAndValue[] settingValues;
	[SerializeField] private VisualSettingsScreen settingsScreen;

	private PostProcessingProfile postProcessingProfile;
    /// <summary>
    /// OnEnable runs before Start on first activation, so this keeps it from refreshing before any
    /// buttons exist.
    /// </summary>
    private bool buttonsAreCreated;

    /// <summary>
    /// Order matters: values must be loaded before the buttons show them, and the template child
    /// must exist when setupButtons runs, before removePrefabButton deletes it.
    /// </summary>
    void Start()
    {
        this.readSettingsFromSavegame();
        this.setDefaultPostProcessingProfile();
        this.setupButtons();
        this.removePrefabButton();

        this.updateSettingValues();
        this.applyAllSettingValues();
    }

    public void readSettingsFromSavegame()
    {
        // Maps each saved enum to the digit string that the cycling and parsing code expect.
        GraphicsSettings graphics = Data.data().getSaveFile().graphics;

        this.setValueForSetting(SettingId.ambientOcclusion, graphics.ambientOcclusionOn ? "true" : "false");

        switch (graphics.antialias)
        {
            case GraphicsSettings.AntialiasSetting.low:
                this.setValueForSetting(SettingId.antialias, "0");
                break;
            case GraphicsSettings.AntialiasSetting.medium:
                this.setValueForSetting(SettingId.antialias, "1");
                break;
            case GraphicsSettings.AntialiasSetting.high:
                this.setValueForSetting(SettingId.antialias, "2");
                break;
        }

        switch (graphics.vsync)
        {
            case GraphicsSettings.VSyncSetting.none:
                this.setValueForSetting(SettingId.vsync, "0");
                break;
            case GraphicsSettings.VSyncSetting.everyFrame:
                this.setValueForSetting(SettingId.vsync, "1");
                break;
            case GraphicsSettings.VSyncSetting.everySecondFrame:
                this.setValueForSetting(SettingId.vsync, "2");
                break;
        }

        // Shadow levels off to veryHigh become "0" to "4", matching the modulo 5 cycle in
        // newValueAfterChangingSetting.
        switch (graphics.shadows)
        {
            case GraphicsSettings.ShadowSetting.off:
                this.setValueForSetting(SettingId.shadowResolution, "0");
                break;
            case GraphicsSettings.ShadowSetting.low:
                this.setValueForSetting(SettingId.shadowResolution, "1");
                break;
            case GraphicsSettings.ShadowSetting.medium:
                this.setValueForSetting(SettingId.shadowResolution, "2");
                break;
            case GraphicsSettings.ShadowSetting.high:
                this.setValueForSetting(SettingId.shadowResolution, "3");
                break;
            case GraphicsSettings.ShadowSetting.veryHigh:
                this.setValueForSetting(SettingId.shadowResolution, "4");
                break;
        }

        // Fullscreen comes from the current screen state, not from the save file.
        this.setValueForSetting(SettingId.fullscreen, Screen.fullScreen ? "true" : "false");
        // A zero saved resolution counts as "none saved" and falls back to the current screen
        // size. For example, 1920 and 1080 become "1920 x 1080".
        this.setValueForSetting(SettingId.resolution, this.formatResolution(graphics.resolution.isZero() ? new GraphicsSettings.ResolutionSetting
        {
            width = Screen.width,
            height = Screen.height,
        } : graphics.resolution));
        this.setValueForSetting(SettingId.colorblind, graphics.colorblind ? "true" : "false");
    }

    /// <summary>
    /// On later activations, refreshes labels and reapplies all settings in case the save changed
    /// meanwhile.
    /// </summary>
    void OnEnable()
    {
        if (this.buttonsAreCreated)
        {
            this.updateSettingValues();
            this.applyAllSettingValues();
        }
    }

    /// <summary>
    /// Both overloads give the same "W x H" text, one for the saved setting and one for Unity's
    /// Resolution.
    /// </summary>
    string formatResolution(GraphicsSettings.ResolutionSetting resolution)
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append(resolution.width);
        stringBuilder.Append(" x ");
        stringBuilder.Append(resolution.height);
        return stringBuilder.ToString();
    }

    string formatResolution(Resolution resolution)
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append(resolution.width);
        stringBuilder.Append(" x ");
        stringBuilder.Append(resolution.height);
        return stringBuilder.ToString();
    }

    public void setDefaultPostProcessingProfile()
    {
        // Installs the clone on the main camera, so the camera and saveProfile share one profile
        // instance.
        this.postProcessingProfile = Instantiate(this.defaultPostProcessingProfile);
        Camera.main.GetComponent<PostProcessingBehaviour>().profile = this.postProcessingProfile;
    }

    public void saveProfile()
    {
        Data.data().postProcessingProfile = this.postProcessingProfile;
    }

    void removePrefabButton()
    {
        // Detaching first takes the template out of the hierarchy at once. Destroy only finishes
        // at the end of the frame, and until then childCount and GetChild would still see it.
        GameObject prefab = this.transform.GetChild(0).gameObject;
        prefab.transform.SetParent(null);
        Destroy(prefab);
    }

    public void updateSettingValues()
    {
        int count = this.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform child = this.transform.GetChild(i);
            VisualSettingButton button = child.GetComponent<VisualSettingButton>();
            // Ids start at 1, so children without a button component or with id 0 (never given
            // data) are skipped.
            if (button == null || button.id == 0)
            {
                continue;
            }

            SettingId buttonSetting = (SettingId) button.id;
            string value = this.getValueForSetting(buttonSetting);
            button.setValue(this.readableValueForSetting(buttonSetting, value));
        }
    }

    public void applyAllSettingValues()
    {
        GraphicsSettings graphics = Data.data().getSaveFile().graphics;
        // Every listed setting is applied, enabled or not, in array order, into one local copy of
        // the graphics settings.
        for (int i = 0; i < this.settings.Length; i++)
        {
            // Fullscreen calls Screen.SetResolution on every pass, so changing any one setting
            // also reapplies the resolution.
            this.applySettingValue(this.settings[i].settingId, this.getValueForSetting(this.settings[i].settingId), ref graphics);
        }
        // The result is written back and saved to disk on every apply.
        Data.data().getSaveFile().graphics = graphics;
        Data.data().saveData();
        // Unity cannot start a coroutine on an inactive object, so while hidden the values are
        // saved but only reapplied by OnEnable.
        if (this.gameObject.activeInHierarchy)
        {
            this.StartCoroutine(this.applyGraphicsDelayed(graphics));
        }
    }

    /// <summary>
    /// Applies the settings captured at call time, two end-of-frame points later.
    /// </summary>
    IEnumerator applyGraphicsDelayed(GraphicsSettings save)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Camera.main.GetComponent<ChangeGraphicsSettings>().applyGraphicsSettings(save);
    }

    /// <summary>
    /// The first matching entry wins. A missing one returns null, which parses as 0 and reads as
    /// "off".
    /// </summary>
    string getValueForSetting(SettingId setting)
    {
        for (int i = 0; i < this.settingValues.Length; i++)
        {
            if (this.settingValues[i].setting == setting) return this.settingValues[i].value;
        }

        return null;
    }

    void setValueForSetting(SettingId setting, string value)
    {
        for (int i = 0; i < this.settingValues.Length; i++)
        {
            if (this.settingValues[i].setting == setting)
            {
                this.settingValues[i].value = value;
                return;
            }
        }

        throw new Exception("Can't set new value for setting: " + setting);
    }

    /// <summary>
    /// Id 0 is not a SettingId and is ignored.
    /// </summary>
    public void changeSetting(SettingId setting)
    {
        if (setting == 0) return;

        string currentValue = this.getValueForSetting(setting);
        string newValue = this.newValueAfterChangingSetting(setting, currentValue);
        this.setValueForSetting(setting, newValue);
        // Applying before refreshing the labels means the labels show the value just saved.
        this.applyAllSettingValues();
        this.updateSettingValues();
    }

    public string newValueAfterChangingSetting(SettingId setting, string currentValue)
    {
        switch (setting)
        {
            case SettingId.antialias:
                // Cycles 0 to 1 to 2 and back: "2" gives (2 + 1) % 3 = 0. A non-numeric value
                // parses as 0 and becomes "1".
                return ((this.parseInt(currentValue) + 1) % 3).ToString();
            case SettingId.shadowResolution:
                // Cycles the five shadow levels: "4" wraps to "0".
                return ((this.parseInt(currentValue) + 1) % 5).ToString();
            case SettingId.vsync:
                return ((this.parseInt(currentValue) + 1) % 3).ToString();
            case SettingId.motionBlur:
                // Any value other than "true", null included, becomes "true".
                return currentValue == "true" ? "false" : "true";
            case SettingId.ambientOcclusion:
                return currentValue == "true" ? "false" : "true";
            case SettingId.fullscreen:
                return currentValue == "true" ? "false" : "true";
			case SettingId.resolution:
				// Resolution does not cycle. It opens the resolution sub-screen and keeps the
				// value, but the caller still reapplies all settings.
				this.settingsScreen.showResolutions();
				return currentValue;
            case SettingId.colorblind:
                return currentValue == "true" ? "false" : "true";
			default:
                throw new Exception("Unknown setting: " + setting);
        }
    }

    public string readableValueForSetting(SettingId setting, string value)
    {
        switch (setting)
        {
            case SettingId.antialias:
                // 1 is medium and 2 is high; anything else, including unparsable text, shows as
                // low.
                switch (this.parseInt(value))
                {
                    case 1:
                        return "video settings quality level medium".localized();
                    case 2:
                        return "video settings quality level high".localized();
                    default:
                        return "video settings quality level low".localized();
                }
            case SettingId.shadowResolution:
                // The default covers "1" and any out-of-range number, labelled low.
                switch (this.parseInt(value))
                {
                    case 0:
                        return "video settings quality level none".localized();
                    case 2:
                        return "video settings quality level medium".localized();
                    case 3:
                        return "video settings quality level high".localized();
                    case 4:
                        return "video settings quality level very high".localized();
					default:
                        return "video settings quality level low".localized();
                }
            case SettingId.vsync:
                // 1 shows as 60 Hz and 2 as 30 Hz; anything else shows as no sync.
                switch (this.parseInt(value))
                {
                    case 1:
                        return "video settings refresh rate 60 hz".localized();
                    case 2:
                        return "video settings refresh rate 30 hz".localized();
                    default:
                        return "video settings refresh rate no sync".localized();
                }
            case SettingId.motionBlur:
                return value == "true" ? "video settings setting on".localized() : "video settings setting off".localized();
            case SettingId.ambientOcclusion:
                return value == "true" ? "video settings setting on".localized() : "video settings setting off".localized();
            case SettingId.fullscreen:
                return value == "true" ? "video settings display fullscreen".localized() : "video settings display windowed".localized();
            // Resolution is shown exactly as stored, already formatted "W x H".
            case SettingId.resolution:
                return value;
            case SettingId.colorblind:
                return value == "true" ? "video settings setting on".localized() : "video settings setting off".localized();
			default:
                throw new Exception("Unknown setting: " + setting);
        }
    }

    /// <summary>
    /// Writes one setting into the caller's graphics struct. vsync and fullscreen also change the
    /// engine state immediately.
    /// </summary>
    public void applySettingValue(SettingId setting, string value, ref GraphicsSettings settings)
    {
        switch (setting)
        {
            case SettingId.antialias:
                int antialias = this.parseInt(value);
                // Values outside 1 and 2 map to low.
                settings.antialias = antialias == 1 ? GraphicsSettings.AntialiasSetting.medium : antialias == 2 ? GraphicsSettings.AntialiasSetting.high : GraphicsSettings.AntialiasSetting.low;
                break;
            case SettingId.shadowResolution:
                int shadow = this.parseInt(value);
                // Values outside 0 to 4 map to medium.
                settings.shadows = shadow == 0 ? GraphicsSettings.ShadowSetting.off : shadow == 1 ? GraphicsSettings.ShadowSetting.low : shadow  == 2 ? GraphicsSettings.ShadowSetting.medium : shadow == 3 ? GraphicsSettings.ShadowSetting.high : shadow == 4 ? GraphicsSettings.ShadowSetting.veryHigh : GraphicsSettings.ShadowSetting.medium;
                break;
            case SettingId.vsync:
                int vsync = this.parseInt(value);
                // Each vsync level also sets the frame-rate target: 0 sets 0, 1 sets 60 and 2 sets
                // 30. Unknown values fall back to every frame at 60.
                if (vsync == 0)
                {
                    settings.vsync = GraphicsSettings.VSyncSetting.none;
                    Application.targetFrameRate = 0;
                }
                else if (vsync == 1)
                {
                    settings.vsync = GraphicsSettings.VSyncSetting.everyFrame;
					Application.targetFrameRate = 60;
				} 
                else if (vsync == 2)
                {
                    settings.vsync = GraphicsSettings.VSyncSetting.everySecondFrame;
                	Application.targetFrameRate = 30;
                }
                else
                {
                    settings.vsync = GraphicsSettings.VSyncSetting.everyFrame;
					Application.targetFrameRate = 60;
				}
				break;
            // Motion blur has a value and a button, but applying it changes nothing.
            case SettingId.motionBlur:
                break;
            case SettingId.ambientOcclusion:
                settings.ambientOcclusionOn = value == "true";
                break;
            case SettingId.fullscreen:
                // Reapplies the saved size, or the current screen size if none is saved, with the
                // new fullscreen flag.
                int width = settings.resolution.isZero() ? Screen.width : settings.resolution.width;
                int height = settings.resolution.isZero() ? Screen.height : settings.resolution.height;
                Screen.SetResolution(width, height, value == "true");
                break;
            case SettingId.colorblind:
                settings.colorblind = value == "true";
                break;
			// The resolution value itself is not applied here.
			case SettingId.resolution:
				break;
			default:
                throw new Exception("Unknown setting: " + setting);
        }
    }

    /// <summary>
    /// Returns _default for null or non-numeric text: "abc" gives 0 and "7" gives 7.
    /// </summary>
    int parseInt(string str, int _default = 0)
    {
        int value;
        if (!int.TryParse(str, out value))
        {
            return _default;
        }

        return value;
    }
    
    /// <summary>
    /// Also available from the component's context menu. Child 0 must be the row template when it
    /// runs.
    /// </summary>
    [ContextMenu("Setup buttons")]
    void setupButtons()
    {
        this.removeChildrenExceptPrefab();
        GameObject prefab = this.transform.GetChild(0).gameObject;
        this.instantiateButtons(prefab);
        this.updateSettingValues();

        this.buttonsAreCreated = true;
    }

    void instantiateButtons(GameObject prefab)
    {
        for (int i = 0; i < this.settings.Length; i++)
        {
            Setting setting = this.settings[i];
            // Disabled settings get no button.
            if (!setting.enabled) continue;
            // setting is a fresh copy in each iteration, so each lambda keeps its own settingId.
            GameObject instance = Instantiate(prefab);
            instance.transform.SetParent(this.transform);
            // SetParent keeps the world scale by default, so the template's local scale is
            // restored after reparenting.
            instance.transform.localScale = prefab.transform.localScale;
            instance.GetComponent<VisualSettingButton>().setData((int) setting.settingId, setting.title.localized(setting.title), setting.explanation.localized(setting.explanation), () => { this.changeSetting(setting.settingId); });
        }
    }

    void removeChildrenExceptPrefab()
    {
        int count = this.transform.childCount;
        // Always removes index 1 and repeats count - 1 times, because each removal shifts the
        // later children down. Only child 0, the template, remains.
        for (int i = 1; i < count; i++)
        {
            Transform child = this.transform.GetChild(1);
            child.transform.SetParent(null);
            // DestroyImmediate removes it at once, so GetChild(0) right after this loop returns
            // the template.
            DestroyImmediate(child.gameObject);
        }
    }

    [Serializable]
    public struct Setting
    {
        public SettingId settingId;
        public string title;
        public string explanation;
        public bool enabled;
    }

    [Serializable]
    public struct SettingAndValue
    {
        public SettingId setting;
        public string value;
    }

    /// <summary>
    /// Values start at 1, so 0 (an unset button id) never matches a setting.
    /// </summary>
    [Serializable]
    public enum SettingId
    {
        antialias = 1,
        shadowResolution = 2,
        vsync = 3,
        motionBlur = 4,
        ambientOcclusion = 5,
        fullscreen = 6,
		resolution = 7,
		colorblind = 8,
    }
}
