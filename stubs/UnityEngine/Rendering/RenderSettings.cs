// Stand-in for the engine's scene lighting (RenderSettings), quality settings (QualitySettings) and the rendering enums: values kept and read back; nothing is lit.
namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }

    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }

    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public enum ShadowProjection { CloseFit = 0, StableFit = 1 }

    public enum ShadowmaskMode { Shadowmask = 0, DistanceShadowmask = 1 }

    public static class RenderSettings
    {
        public static Light sun { get; set; }
        public static Material skybox { get; set; }
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static float ambientIntensity { get; set; } = 1f;
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
        public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
    }

    // The settings that the game's graphics options write.
    public static class QualitySettings
    {
        /// <summary>
        /// These start at fixed values in this stub; in Unity they come from the project's active
        /// quality level.
        /// </summary>
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
        public static ShadowmaskMode shadowmaskMode { get; set; } = ShadowmaskMode.Shadowmask;
        public static int shadowCascades { get; set; } = 4;
        public static float shadowDistance { get; set; } = 150f;
        public static float shadowCascade2Split { get; set; } = 1f / 3f;
        public static Vector3 shadowCascade4Split { get; set; } = new Vector3(0.067f, 0.2f, 0.467f);
        public static float shadowNearPlaneOffset { get; set; } = 3f;
        public static int pixelLightCount { get; set; } = 4;
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
        public static float lodBias { get; set; } = 1f;
        public static int vSyncCount { get; set; } = 1;
    }
}
