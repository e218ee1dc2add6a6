/*
 * Captures and restores the scene's global render settings through a ScriptableObject asset.
 * LightingSettings copies the sun, skybox, ambient colours, ambient mode and fog values out of
 * RenderSettings in Gather, and writes the same fields back in Apply. The component applies its
 * assigned asset on Awake and again whenever it is validated in the editor. It also offers Save
 * and Load context-menu entries that gather into the asset or apply from it.
 */
using UnityEngine;
using UnityEngine.Rendering;

[CreateAssetMenu(fileName = "LightingInformation.asset", menuName = "ZombieSurvival/LightingInformation")]
public class LightingSettings : ScriptableObject
{

    public Light sun;

    public Material skybox;

    public Color ambientSkyColor;

    public Color ambientEquatorColor;

    public Color ambientGroundColor;

    public Color fogColor;

    public float fogDensity;

    public bool fog;

    public AmbientMode ambientMode;

    /// <summary>
    /// Overwrites every field of the asset with the current scene values, replacing what was stored
    /// before.
    /// </summary>
    public void Gather()
    {
        sun = RenderSettings.sun;
        skybox = RenderSettings.skybox;

        ambientSkyColor = RenderSettings.ambientSkyColor;
        ambientEquatorColor = RenderSettings.ambientEquatorColor;
        ambientGroundColor = RenderSettings.ambientGroundColor;

        fogColor = RenderSettings.fogColor;
        fogDensity = RenderSettings.fogDensity;
        fog = RenderSettings.fog;

        ambientMode = RenderSettings.ambientMode;
    }

    /// <summary>
    /// Writes the fields back in the same groups Gather reads them, so a Gather followed by an
    /// Apply restores the same settings.
    /// </summary>
    public void Apply()
    {
        RenderSettings.sun = sun;
        RenderSettings.skybox = skybox;

        RenderSettings.ambientSkyColor = ambientSkyColor;
        RenderSettings.ambientEquatorColor = ambientEquatorColor;
        RenderSettings.ambientGroundColor = ambientGroundColor;

        RenderSettings.fogColor = fogColor;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fog = fog;

        RenderSettings.ambientMode = ambientMode;
    }
}

public class ZS_LightingSettingsComponent : ZS_MonoBehaviour
{
    #region Serialised Variables

#pragma warning disable 649
    [SerializeField]
    private LightingSettings lightingSettings;

#pragma warning restore 649
    #endregion

    #region Unity Methods

    protected void Awake()
    {
        // Applying on Awake makes the asset's lighting take effect as soon as the component's
        // scene loads.
        LoadSettingsFromFile();
    }

    #endregion

    [ContextMenu("Save")]
    private void SaveSettingsToFile()
    {
        // Both Save and Load do nothing when no asset is assigned.
        if (lightingSettings != null)
        {
            lightingSettings.Gather();
        }
    }

    [ContextMenu("Load")]
    private void LoadSettingsFromFile()
    {
        if (lightingSettings != null)
        {
            lightingSettings.Apply();
        }
    }

    /// <summary>
    /// Reapplying on validate means that changing this component in the inspector immediately
    /// overwrites the open scene's RenderSettings with the asset's values.
    /// </summary>
    protected override void OnValidate()
    {
        base.OnValidate();

        LoadSettingsFromFile();
    }
}
