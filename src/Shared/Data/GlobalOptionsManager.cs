using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds the player's options: loads them from the data folder (the shipped defaults the first
/// time), applies them, saves them, and tells the listeners of each group of settings what changed.
/// Defaults and graphics presets ship under Resources/Options/.
/// </summary>
public static class GlobalOptionsManager
{
    private const string kFileName = "options.json";
    private const string kFolder = "Options/";

    private static readonly Dictionary<string, ScriptableObject> sAssets = new Dictionary<string, ScriptableObject>();
    private static OptionsContainer sCurrentOptions;
    private static bool sInitialised;

    public static OptionsContainer CurrentOptions
    {
        get
        {
            Initialise();
            return sCurrentOptions;
        }
    }

    static GlobalOptionsManager()
    {
        // A graphics or game listener that starts after the options loaded is given them as it registers.
        GlobalCallbackSystem.AddInitialState<ZS_IOnGraphicsOptionsChanged>(listener =>
            listener.OnGraphicsOptionsChanged(CurrentOptions.graphicsSettings, CurrentOptions.graphicsSettings));
        GlobalCallbackSystem.AddInitialState<ZS_IOnGameOptionsChanged>(listener =>
            listener.OnGameOptionsChanged(CurrentOptions.gameSettings, CurrentOptions.gameSettings));
    }

    private static string FilePath { get { return Path.Combine(Application.persistentDataPath, kFileName); } }

    /// <summary>
    /// Loads the saved options (or the defaults, saved at once) and applies them; later calls do nothing.
    /// </summary>
    public static void Initialise()
    {
        if (sInitialised)
        {
            return;
        }
        sInitialised = true;

        OptionsContainer options = DefaultOptions();
        bool saved = File.Exists(FilePath);
        if (saved)
        {
            OptionsContainer_Saveable saveable = JsonUtility.FromJson<OptionsContainer_Saveable>(File.ReadAllText(FilePath));
            if (saveable != null)
            {
                options = saveable.options;
            }
        }
        options.graphicsPreset = MatchingPreset(options.graphicsSettings);

        sCurrentOptions = options;
        Apply(options, true);
        if (!saved)
        {
            SaveSettings();
        }
    }

    public static void SaveSettings()
    {
        Initialise();
        OptionsContainer_Saveable saveable = new OptionsContainer_Saveable { options = sCurrentOptions };
        File.WriteAllText(FilePath, JsonUtility.ToJson(saveable, true));
    }

    /// <summary>
    /// Makes the options current. Choosing a graphics preset brings in its settings, and settings
    /// that match no preset make the preset Custom. The window is resized only when
    /// applyWindowSettings is set (the options menu's Apply), so browsing the options does not
    /// resize it. Each group whose settings changed (all of them when forceCallbacks is set) has its
    /// listeners told.
    /// </summary>
    public static void OnOptionsChanged(OptionsContainer options, bool applyWindowSettings, bool forceCallbacks)
    {
        Initialise();
        OptionsContainer before = sCurrentOptions;

        if (options.graphicsPreset != GraphicsPreset.Custom && options.graphicsPreset != before.graphicsPreset)
        {
            ApplyGraphicsPreset(ref options, options.graphicsPreset);
        }
        options.graphicsPreset = MatchingPreset(options.graphicsSettings);

        sCurrentOptions = options;
        Apply(options, applyWindowSettings);

        bool anyChanged = false;
        if (forceCallbacks || before.windowSettings != options.windowSettings)
        {
            ZS_IOnWindowsOptionsChangedHelper.Call(before.windowSettings, options.windowSettings);
            anyChanged = true;
        }
        if (forceCallbacks || before.graphicsSettings != options.graphicsSettings)
        {
            ZS_IOnGraphicsOptionsChangedHelper.Call(before.graphicsSettings, options.graphicsSettings);
            anyChanged = true;
        }
        if (forceCallbacks || before.soundSettings != options.soundSettings)
        {
            ZS_IOnSoundOptionsChangedHelper.Call(before.soundSettings, options.soundSettings);
            anyChanged = true;
        }
        if (forceCallbacks || before.gameSettings != options.gameSettings)
        {
            ZS_IOnGameOptionsChangedHelper.Call(before.gameSettings, options.gameSettings);
            anyChanged = true;
        }
        if (forceCallbacks || before.controlsSettings != options.controlsSettings)
        {
            ZS_IOnControlOptionsChangedHelper.Call(before.controlsSettings, options.controlsSettings);
            anyChanged = true;
        }
        if (anyChanged || before.graphicsPreset != options.graphicsPreset)
        {
            ZS_IOnOptionsChangedHelper.Call(before, options);
        }
    }

    /// <summary>
    /// What the engine does itself: the window, the frame rate and the mixers' volumes. The rest is
    /// applied by the listeners of the options-changed callbacks.
    /// </summary>
    private static void Apply(OptionsContainer options, bool applyWindowSettings)
    {
        if (applyWindowSettings)
        {
            WindowSettings window = options.windowSettings;
            if (window.resolutionWidth > 0 && window.resolutionHeight > 0)
            {
                Screen.SetResolution(window.resolutionWidth, window.resolutionHeight,
                    window.windowed ? FullScreenMode.Windowed : FullScreenMode.FullScreenWindow, window.refreshRate);
            }
        }
        Application.targetFrameRate = TargetFrameRate(options.gameSettings);
        SoundMixerContainer mixers = SoundMixerContainer.Instance();
        SetVolume(mixers.MasterVolume, options.soundSettings, SoundType.MasterVolume);
        SetVolume(mixers.Music, options.soundSettings, SoundType.MusicVolume);
        SetVolume(mixers.UI, options.soundSettings, SoundType.UIVolume);
    }

    /// <summary>
    /// The volume, in decibels, on the parameter named after its sound type of each group's mixer.
    /// </summary>
    private static void SetVolume(UnityEngine.Audio.AudioMixerGroup[] groups, SoundSettings settings, SoundType type)
    {
        foreach (UnityEngine.Audio.AudioMixerGroup group in groups)
        {
            group.audioMixer.SetFloat(type.ToString(), Mathf.Log10(Mathf.Max(settings[type], 0.0001f)) * 20f);
        }
    }

    private static int TargetFrameRate(GameSettings settings)
    {
        switch (settings.targetFPS)
        {
            case GameSettings.FPSTarget.FPS30: return 30;
            case GameSettings.FPSTarget.FPS60: return 60;
            case GameSettings.FPSTarget.FPS90: return 90;
            case GameSettings.FPSTarget.FPS120: return 120;
            case GameSettings.FPSTarget.FPS240: return 240;
            case GameSettings.FPSTarget.Custom:
                return Mathf.Clamp(settings.customTargetFPS, GameSettings.kCustomTargetFPSMin, GameSettings.kCustomTargetFPSMax);
            default: return -1;
        }
    }

    /// <summary>
    /// Fog of the chosen draw distance, checked every frame because levels set their own fog when
    /// they load: with fog on, the far end fades out at least as thickly as the setting asks.
    /// </summary>
    public static void UpdateFogSettings(ref OptionsContainer options)
    {
        DrawDistanceSettingContainer drawDistance = options.graphicsSettings.DrawDistance;
        if (!drawDistance.isFogOn)
        {
            return;
        }
        if (!RenderSettings.fog)
        {
            RenderSettings.fog = true;
            RenderSettings.fogColor = drawDistance.fogColour;
            RenderSettings.fogDensity = drawDistance.fogDensity;
        }
        else if (RenderSettings.fogDensity < drawDistance.fogDensity)
        {
            RenderSettings.fogDensity = drawDistance.fogDensity;
        }
    }

    public static void ApplyGraphicsPreset(ref OptionsContainer options, GraphicsPreset preset)
    {
        if (preset == GraphicsPreset.Custom)
        {
            options.graphicsPreset = preset;
            return;
        }
        options.graphicsSettings = PresetSettings(preset);
        options.graphicsPreset = preset;
    }

    public static void ApplyGraphicsDefaults()
    {
        OptionsContainer options = CurrentOptions;
        ApplyGraphicsPreset(ref options, DefaultPreset);
        OnOptionsChanged(options, false, false);
    }

    public static void ApplyGameDefaults()
    {
        OptionsContainer options = CurrentOptions;
        options.gameSettings = Load<GameSettingsScriptable>("GameSettings").settings;
        OnOptionsChanged(options, false, false);
    }

    public static void ApplySoundDefaults()
    {
        OptionsContainer options = CurrentOptions;
        options.soundSettings = Load<SoundSettingsScriptable>("SoundSettings").settings;
        OnOptionsChanged(options, false, false);
    }

    public static void ApplyControlsDefaults()
    {
        OptionsContainer options = CurrentOptions;
        options.controlsSettings = Load<ControlSettingsScriptable>("ControlsSettings").settings;
        OnOptionsChanged(options, false, false);
    }

    public static LightQualitySettingContainer LightQualityContainer(LightQualitySetting setting)
    {
        return Load<LightQualitySettingContainer>("Sub/LightQualitySetting_" + setting);
    }

    public static BloodQualitySettingContainer BloodQualitySettings(BloodQualitySetting setting)
    {
        return Load<BloodQualitySettingContainer>("Sub/BloodQualitySetting_" + setting);
    }

    public static DrawDistanceSettingContainer DrawDistanceSettings(DrawDistanceSetting setting)
    {
        return Load<DrawDistanceSettingContainer>("Sub/DrawDistanceSetting_" + setting);
    }

    private const GraphicsPreset DefaultPreset = GraphicsPreset.High;

    private static OptionsContainer DefaultOptions()
    {
        OptionsContainer options = new OptionsContainer();
        Resolution screen = Screen.currentResolution;
        options.windowSettings = new WindowSettings
        {
            windowed = false,
            vsync = true,
            resolutionWidth = screen.width,
            resolutionHeight = screen.height,
            refreshRate = screen.refreshRate,
        };
        ApplyGraphicsPreset(ref options, DefaultPreset);
        options.soundSettings = Load<SoundSettingsScriptable>("SoundSettings").settings;
        options.gameSettings = Load<GameSettingsScriptable>("GameSettings").settings;
        options.controlsSettings = Load<ControlSettingsScriptable>("ControlsSettings").settings;
        return options;
    }

    private static GraphicsSettings PresetSettings(GraphicsPreset preset)
    {
        return Load<GraphicsSettingsScriptable>("GraphicsSettings_" + preset).settings;
    }

    private static GraphicsPreset MatchingPreset(GraphicsSettings settings)
    {
        for (GraphicsPreset preset = GraphicsPreset.VeryLow; preset < GraphicsPreset.Custom; ++preset)
        {
            if (PresetSettings(preset) == settings)
            {
                return preset;
            }
        }
        return GraphicsPreset.Custom;
    }

    /// <summary>
    /// The shipped asset, loaded once; a missing one is logged and read as a blank asset.
    /// </summary>
    private static T Load<T>(string path) where T : ScriptableObject
    {
        if (sAssets.TryGetValue(path, out ScriptableObject loaded))
        {
            return (T)loaded;
        }
        T asset = Resources.Load<T>(kFolder + path);
        if (asset == null)
        {
            DebugWrapper.LogException($"The options asset '{kFolder + path}' does not ship");
            asset = ScriptableObject.CreateInstance<T>();
        }
        sAssets.Add(path, asset);
        return asset;
    }
}
