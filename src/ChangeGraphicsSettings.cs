/*
 * Applies a GraphicsSettings value to the running game, either on Start from the save file's
 * graphics entry when applyOnStart is set, or whenever applyGraphicsSettings is called. Each
 * setting has its own helper. Ambient occlusion and antialiasing edit the main camera's
 * post-processing profile and do nothing when there is none. The other helpers write to Screen,
 * QualitySettings, Application and the serialized purple material.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public sealed class ChangeGraphicsSettings : MonoBehaviour
{
	[SerializeField]
	private Material purpleMaterial;

	[SerializeField]
	private bool applyOnStart = true;

	void Start()
	{
		if (applyOnStart)
		{
			applyGraphicsSettings(Data.data().getSaveFile().graphics);
		}
	}

	public void applyGraphicsSettings(GraphicsSettings settings)
	{
		PostProcessingProfile postProcessingProfile = getPostProcessingProfile();
		applyResolutionSetting(settings.resolution);
		applyAmbientOcclusionSetting(settings.ambientOcclusionOn, postProcessingProfile);
		applyVsyncSetting(settings.vsync);
		applyShadowSetting(settings.shadows);
		applyAntialiasSetting(settings.antialias, postProcessingProfile);
		applyColorblindSetting(settings.colorblind);
	}

	void applyColorblindSetting(bool on)
	{
		// Colorblind mode picks the darker purple, and off picks the brighter one. The colour is
		// set on the material, so every renderer using it changes.
		purpleMaterial.color = (on ? new Color(0.34509805f, 0.06666667f, 0.4117647f) : new Color(0.5921569f, 0.18039216f, 1f));
	}

	void applyResolutionSetting(GraphicsSettings.ResolutionSetting setting)
	{
		// Only a saved size that exactly matches one of Screen.resolutions is applied. A zero or
		// unmatched size falls through and reapplies the current screen size, or 1920x1080 if the
		// screen reports zero. For example, a saved 1281x720 that is not listed keeps the current
		// size.
		if (setting.width > 0 && setting.height > 0)
		{
			Resolution[] resolutions = Screen.resolutions;
			foreach (Resolution resolution in resolutions)
			{
				if (resolution.width == setting.width && resolution.height == setting.height)
				{
					Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
					return;
				}
			}
		}
		if (Screen.width > 0 && Screen.height > 0)
		{
			Screen.SetResolution(Screen.width, Screen.height, Screen.fullScreen);
		}
		else
		{
			Screen.SetResolution(1920, 1080, Screen.fullScreen);
		}
	}

	void applyAmbientOcclusionSetting(bool on, PostProcessingProfile profile)
	{
		if (profile != null)
		{
			profile.ambientOcclusion.enabled = on;
			if (!on)
			{
				// Turning occlusion off also clears the main camera's depth texture mode. Turning
				// it on does not restore that mode here.
				Camera.main.depthTextureMode = DepthTextureMode.None;
			}
		}
	}

	void applyVsyncSetting(GraphicsSettings.VSyncSetting setting)
	{
		switch (setting)
		{
		case GraphicsSettings.VSyncSetting.none:
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 0;
			break;
		case GraphicsSettings.VSyncSetting.everySecondFrame:
			QualitySettings.vSyncCount = 2;
			Application.targetFrameRate = 30;
			break;
		case GraphicsSettings.VSyncSetting.everyFrame:
		// Any unlisted value falls back to syncing every frame with a 60 fps target.
		default:
			QualitySettings.vSyncCount = 1;
			Application.targetFrameRate = 60;
			break;
		}
	}

	void applyShadowSetting(GraphicsSettings.ShadowSetting setting)
	{
		if (setting == GraphicsSettings.ShadowSetting.off)
		{
			QualitySettings.shadows = ShadowQuality.Disable;
			return;
		}
		// Every setting other than off uses hard shadows only. The switch then sets only the
		// resolution, and unlisted values get Medium.
		QualitySettings.shadows = ShadowQuality.HardOnly;
		switch (setting)
		{
		case GraphicsSettings.ShadowSetting.low:
			QualitySettings.shadowResolution = ShadowResolution.Low;
			break;
		case GraphicsSettings.ShadowSetting.high:
			QualitySettings.shadowResolution = ShadowResolution.High;
			break;
		case GraphicsSettings.ShadowSetting.veryHigh:
			QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
			break;
		default:
			QualitySettings.shadowResolution = ShadowResolution.Medium;
			break;
		}
	}

	void applyAntialiasSetting(GraphicsSettings.AntialiasSetting setting, PostProcessingProfile profile)
	{
		if (profile != null)
		{
			// AntialiasingModel.Settings is a struct, so this is a copy. The preset change only
			// takes effect when it is assigned back after the switch.
			AntialiasingModel.Settings settings = profile.antialiasing.settings;
			switch (setting)
			{
			case GraphicsSettings.AntialiasSetting.medium:
				settings.fxaaSettings.preset = AntialiasingModel.FxaaPreset.Default;
				break;
			case GraphicsSettings.AntialiasSetting.high:
				settings.fxaaSettings.preset = AntialiasingModel.FxaaPreset.ExtremeQuality;
				break;
			case GraphicsSettings.AntialiasSetting.low:
			default:
				settings.fxaaSettings.preset = AntialiasingModel.FxaaPreset.ExtremePerformance;
				break;
			}
			profile.antialiasing.settings = settings;
		}
	}

	PostProcessingProfile getPostProcessingProfile()
	{
		// Yields null when the main camera has no PostProcessingBehaviour, which makes both
		// profile helpers skip their work.
		return Camera.main.GetComponent<PostProcessingBehaviour>()?.profile;
	}
}
