/*
 * Holds the level, wave data and difficulty chosen for the current game in a persistent singleton,
 * and forwards queries to them. Set replaces all three. OnAwake initialises the level's reward
 * container and copies its wave information when a level is assigned in the inspector. Wave and
 * time queries go to the stored wave information, which Set may make differ from the level's own.
 * Reward and difficulty queries go to the level.
 */
using UnityEngine;

public class ZS_LevelInformationObject : PersistentSingleton<ZS_LevelInformationObject>
{
    [SerializeField] private ZS_LevelInformation referenceLevelInfo;
    /// <summary>
    /// Not serialized, so it comes only from OnAwake or Set and stays null if neither supplies one.
    /// </summary>
    private ZS_WaveInformation waveInformation;
    [SerializeField] private ZS_LevelInformation.Difficulty difficulty = ZS_LevelInformation.Difficulty.Easy;

    public ZS_LevelInformation LevelInformation => referenceLevelInfo;
    public ZS_WaveInformation WaveInformation => waveInformation;
    public ZS_LevelInformation.Difficulty Difficulty => difficulty;

    protected override void OnAwake()
    {
        base.OnAwake();

        if (referenceLevelInfo != null)
        {
            referenceLevelInfo.rewardContainer.Initialise();
            waveInformation = referenceLevelInfo.waveInformation;
        }
    }

    /// <summary>
    /// Unlike OnAwake, this does not initialise the new level's reward container.
    /// </summary>
    public void Set(ZS_LevelInformation referenceLevelInfo, ZS_WaveInformation waveInformation, ZS_LevelInformation.Difficulty difficulty)
    {
        this.referenceLevelInfo = referenceLevelInfo;
        this.waveInformation = waveInformation;
        this.difficulty = difficulty;
    }

    /// <summary>
    /// Runs the start-up at once when Awake has not made an instance yet, so the caller can reach
    /// it through Instance in the same frame.
    /// </summary>
    public void ForceInit()
    {
        if (Instance == null)
        {
            Awake();
        }
    }

    /// <summary>
    /// After OnAwake the stored reference is the level asset's own waveInformation object, so any
    /// change made here is seen through both.
    /// </summary>
    public void RestrictZombieTypes(EZombieType[] zombieTypes)
    {
        WaveInformation.RemoveNonExistantTypes(zombieTypes);
    }

    public ZS_WaveInformation.Wave GetWaveInformation(int wave, int playerCount)
    {
        return waveInformation.GetWaveInformation(wave, playerCount);
    }

    public ZS_LevelTimeInformation.Time GetTimeForWave(int wave)
    {
        return waveInformation.GetTimeForWave(wave);
    }

    /// <summary>
    /// Uses the stored difficulty; a value outside the four levels falls back to medium.
    /// </summary>
    public ZS_Difficulty GetDifficulty()
    {
        return referenceLevelInfo.GetDifficulty(difficulty);
    }

    public ZS_ResourceCash GetCashWorth(EZombieType type)
    {
        return referenceLevelInfo.rewardContainer.GetCashWorth(type);
    }

    public ZS_Score GetScoreWorth(EZombieType type)
    {
        return referenceLevelInfo.rewardContainer.GetScoreWorth(type);
    }

    public void GetZombieCount(int wave, int playerCount, out int countNormal, out int countSpecial)
    {
        waveInformation.GetZombieCount(wave, playerCount, out countNormal, out countSpecial);
    }

    public void GetZombieCount(int wave, int playerCount, out int countNormal, out int countSpecial, out int countBoss)
    {
        waveInformation.GetZombieCount(wave, playerCount, out countNormal, out countSpecial, out countBoss);
    }
}
