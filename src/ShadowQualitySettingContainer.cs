/*
 * Holds one tier's shadow settings as an asset, using Unity's shadow enums plus a local cascade
 * enum. Valid checks only the cascade splits, and only when four cascades are chosen.
 */
using UnityEngine;
using UnityEngine.Rendering;

[CreateAssetMenu(fileName = "ShadowQualitySetting_.asset", menuName = "ZombieSurvival/Options/Sub/Shadows")]
public class ShadowQualitySettingContainer : ScriptableObject, ISubSetting
{
    /// <summary>
    /// The values are 0 to 2, not the cascade counts, so code that needs a count must map them.
    /// </summary>
    public enum ShadowCascades
    {
        Cascades0 = 0,
        Cascades2 = 1,
        Cascades4 = 2,
    }

    public ShadowmaskMode shadowmaskMode;
    public ShadowProjection shadowProjection;
    public ShadowQuality shadowQuality;
    public ShadowCascades shadowCascades;
    public float shadowDistance = 100f;
    public float shadowCascadeSplit1;

    [ConditionalEnable(nameof(shadowCascades), ShadowCascades.Cascades4)]
    public float shadowCascadeSplit2;

    [ConditionalEnable(nameof(shadowCascades), ShadowCascades.Cascades4)]
    public float shadowCascadeSplit3;

    public float shadowNearPlaneOffset = 3f;

    public bool Valid()
    {
        // The check is strict: splits 0.1, 0.3, 0.6 pass, while 0.3, 0.3, 0.6 fail. With zero or
        // two cascades, the splits are not checked.
        if (
            shadowCascades == ShadowCascades.Cascades4 &&
            !(shadowCascadeSplit1 < shadowCascadeSplit2 && shadowCascadeSplit2 < shadowCascadeSplit3)
        )
        {
            DebugWrapper.LogException("The spacing for 4 cascades should be incremental ( split1 < split2 < split3 )");
            return false;
        }

        return true;
    }
}
