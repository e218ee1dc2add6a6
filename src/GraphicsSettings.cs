/*
 * Holds the graphics options as a serializable value type. The enum fields pick tiers, and the
 * container properties resolve them through GlobalOptionsManager to the matching sub-setting
 * assets. GraphicsSettingsScriptable wraps one copy as an asset.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

[Serializable]
public struct GraphicsSettings {
    public TextureQualitySetting textureQuality;
    public ModelQualitySetting modelQuality;
    public ShadowResolution shadowResolution;
    public ShadowQualitySetting shadowQuality;
    public AntialiasingSetting antialiasing;
    public LightQualitySetting lightQuality;
    public BloodQualitySetting bloodQuality;
    public DrawDistanceSetting drawDistance;

    /// <summary>
    /// Resolved again on every read, so the result follows the enum's current value.
    /// </summary>
    public LightQualitySettingContainer LightQuality {
        get => GlobalOptionsManager.LightQualityContainer(lightQuality);
    }

    public BloodQualitySettingContainer BloodQuality {
        get => GlobalOptionsManager.BloodQualitySettings(bloodQuality);
    }

    public DrawDistanceSettingContainer DrawDistance {
        get => GlobalOptionsManager.DrawDistanceSettings(drawDistance);
    }

    /// <summary>
    /// Both rendering-scale bounds are 1.0.
    /// </summary>
    public const float kRenderingScaleMin = 1.0f;

    public const float kRenderingScaleMax = 1.0f;
    public float renderingScale;
    public bool playZombieAnimationOnDeath;

    #region  OverrideOperator
    /// <summary>
    /// Equals is not overridden, so this is the default value-type comparison of every field,
    /// including the float renderingScale.
    /// </summary>
    public static bool operator ==(GraphicsSettings lhs, GraphicsSettings rhs) {
        return lhs.Equals(rhs);
    }

    public static bool operator !=(GraphicsSettings lhs, GraphicsSettings rhs) {
        return !lhs.Equals(rhs);
    }
    #endregion
}

/// <summary>
/// Asset wrapper that lets a full GraphicsSettings value be authored in the editor.
/// </summary>
[CreateAssetMenu(fileName = "GraphicsSetting.asset", menuName = "ZombieSurvival/Options/GraphicsSettings")]
[Serializable]
public class GraphicsSettingsScriptable : ScriptableObject {
    public GraphicsSettings settings;
}
