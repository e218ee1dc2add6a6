/*
 * Describes one playable level as an asset: scene name, display text, preview, per-difficulty
 * settings, DLC state, mask spawning, rewards and waves. Difficulty settings are chosen by enum,
 * ownership is checked through the platform DLC service, and whether the level is loaded is judged
 * by matching its scene name against the active scenes.
 */
using UnityEngine;

public class ZS_LevelInformation : ScriptableObject
{
    public bool allowOnDevelopmentBuild = true;
    public bool allowOnGoldBuild = true;

    public string level;
    public LocalisedString levelDisplayName;
    public LocalisedString levelDescription;
    public Sprite previewImage;
    public int index;

    [SerializeField] private ZS_Difficulty difficultySetting_easy;
    [SerializeField] private ZS_Difficulty difficultySetting_medium;
    [SerializeField] private ZS_Difficulty difficultySetting_hard;
    [SerializeField] private ZS_Difficulty difficultySetting_expert;

    [SerializeField] private bool isDLC = false;
    [SerializeField, ConditionalEnable(nameof(isDLC), true)] private PlatformPackage dlcInfo = null;

    [SerializeField] private ZS_MaskContainer maskContainer = null;
    [SerializeField] private float maskSpawnChance;

    public ZS_RewardContainer rewardContainer;
    public ZS_WaveInformation waveInformation;

    public bool IsDLC => isDLC;
    public PlatformPackage DlcInfo => dlcInfo;
    public ZS_MaskContainer MaskContainer => maskContainer;
    public float MaskSpawnChance => maskSpawnChance;

    /// <summary>
    /// Non-DLC levels always count as owned; DLC levels ask the platform integration about dlcInfo.
    /// </summary>
    public bool IsOwned => !IsDLC || PlatformIntegrationBase.DLC.DoOwnDLC(DlcInfo);

    /// <summary>
    /// Any value outside the four named cases, including Unkown, logs an exception and falls back
    /// to the medium settings.
    /// </summary>
    public ZS_Difficulty GetDifficulty(Difficulty difficulty)
    {
        switch (difficulty)
        {
            case Difficulty.Easy:
                return difficultySetting_easy;
            case Difficulty.Medium:
                return difficultySetting_medium;
            case Difficulty.Hard:
                return difficultySetting_hard;
            case Difficulty.Expert:
                return difficultySetting_expert;
            default:
                DebugWrapper.LogException($"Trying to get difficulty of {difficulty} but that doesn't really exist, gonna return medium instead");
                return difficultySetting_medium;
        }
    }

    public enum Difficulty
    {
        Easy,
        Medium,
        Hard,
        Expert,
        Unkown
    }

    public bool IsValid
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Reports the play to the global stats under the level's scene name string.
    /// </summary>
    public void NotifyPlayed()
    {
        ZS_GlobalStatsManager.GamePlayed(level);
    }

    /// <summary>
    /// True only when an active scene's name exactly equals level; false when no active scene
    /// matches.
    /// </summary>
    public bool IsLoaded()
    {
        int count = ZS_SceneManager.GetActiveSceneCount();
        for (int i = 0; i < count; i++)
        {
            if (ZS_SceneManager.GetActiveScene(i).name == level)
            {
                return true;
            }
        }
        return false;
    }
}
