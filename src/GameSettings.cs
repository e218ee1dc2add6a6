/*
 * Holds general game options as a serializable struct: frame-rate target, cursor look, debug and
 * lighting toggles, and aura colour defaults. An asset class wraps the struct so a settings set
 * can be created from the editor menu.
 */
using UnityEngine;

[System.Serializable]
public struct GameSettings
{
    /// <summary>
    /// FPS Configuration
    /// </summary>
    public bool showFPS;

    /// <summary>
    /// Unity stores enum fields by their number, so changing these values changes what existing
    /// assets mean.
    /// </summary>
    public enum FPSTarget
    {
        FPS30 = 0,
        FPS60 = 1,
        FPS90 = 2,
        FPS120 = 3,
        FPS240 = 4,
        Infinite = 5,
        Custom = 6,
    }

    public FPSTarget targetFPS;

    public int customTargetFPS;

    /// <summary>
    /// Nothing in this struct clamps customTargetFPS or cursorSize to these bounds.
    /// </summary>
    public const int kCustomTargetFPSMin = 30;
    public const int kCustomTargetFPSMax = 240;

    /// <summary>
    /// Cursor Configuration
    /// </summary>
    public enum ECursorColour
    {
        Red = 0,
        White,
        Green,
        Blue,
        Yellow
    }

    public ECursorColour cursorColour;

    public const float kCursorSizeMin = 0.1f;
    public const float kCursorSizeMax = 3.0f;

    public float cursorSize;

    public bool extraDebugInfoGold;

    public bool extraDebugInfoDev;

    public bool allowIngameSlowmo;

    public bool enableDiscoLights;

    public bool auraEnableSupport;

    public float auraDefaultR;
    public float auraDefaultG;
    public float auraDefaultB;
    public float auraMaxAlpha;

    /// <summary>
    /// Compares every field through ValueType.Equals, so the float fields must match exactly.
    /// </summary>
    public static bool operator ==(GameSettings lhs, GameSettings rhs)
    {
        return lhs.Equals(rhs);
    }

    public static bool operator !=(GameSettings lhs, GameSettings rhs)
    {
        return !lhs.Equals(rhs);
    }
}


[System.Serializable]
[CreateAssetMenu(fileName = "GameSettings.asset", menuName = "ZombieSurvival/Options/GameSettings")]
public class GameSettingsScriptable : ScriptableObject
{
    public GameSettings settings;
}
