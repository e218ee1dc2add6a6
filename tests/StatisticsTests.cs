using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;

public class StatisticsTests : ZS_IOnStatisticChanged, PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked
{
    static PlatformIntegration_Stats.Stats Stats => PlatformIntegrationBase.Stats;
    readonly List<string> changes = new List<string>();
    readonly List<string> unlocked = new List<string>();

    void ZS_IOnStatisticChanged.OnStatisticChanged(string statName, int oldValue, int newValue) => changes.Add($"{statName}:{oldValue}->{newValue}");
    void PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked.OnAchievementUnlocked(string achievement) => unlocked.Add(achievement);

    [SetUp]
    public void SetUp()
    {
        TestGame.Boot(2);
        changes.Clear();
        unlocked.Clear();
    }

    [TearDown]
    public void TearDown()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnStatisticChanged>(this);
        GlobalCallbackSystem.UnregisterCallback<PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked>(this);
    }

    [Test]
    public void GamesPlayedAreCountedAndKeptInTheDataFolder()
    {
        ZS_GlobalStatsManager.GamePlayed("Level_mall");
        ZS_GlobalStatsManager.GamePlayed("Level_mall");
        ZS_GlobalStatsManager.GamePlayed("Level_unknown");

        string folder = Application.persistentDataPath;
        Application.SetDataFolder(folder + "-elsewhere");
        Assert.That(Stats.GetStat("games_played", 0), Is.EqualTo(0));
        Application.SetDataFolder(folder);
        Assert.That(Stats.GetStat("games_played", 0), Is.EqualTo(3));
        Assert.That(Stats.GetStat("games_played_mall", 0), Is.EqualTo(2));
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ExplorerUnlocksOnceEveryMapIsPlayedCountingEarlierSessions()
    {
        GlobalCallbackSystem.RegisterCallback<PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked>(this);
        ZS_GlobalStatsManager.GamePlayed("Level_mall");
        ZS_GlobalStatsManager.GamePlayed("Level_bridge");
        ZS_GlobalStatsManager.GamePlayed("Level_bridge");
        Assert.That(Stats.IsAchievementUnlocked("all_maps"), Is.False);

        // A new session in the same data folder: the maps played before are read back from the stats.
        string folder = Application.persistentDataPath;
        TestGame.Reset();
        Application.SetDataFolder(folder);
        BootScene.Create();
        EngineLoop.RunFrames(2);
        ZS_GlobalStatsManager.GamePlayed("Level_city");
        Assert.That(Stats.IsAchievementUnlocked("all_maps"), Is.True);
        Assert.That(unlocked, Is.EqualTo(new[] { "all_maps" }));
    }

    [Test]
    public void CompleteUnlocksWithTheLastOtherAchievementOnly()
    {
        string[] others = { "build_first_item", "all_maps", "first_respawn", "got_bit", "kill_spitters", "kill_enemies", "kill_soupex", "kill_boss", "spend_money_build", "spend_time", "first_game" };
        for (int i = 0; i < others.Length - 1; i++)
            Stats.UnlockAchievement(others[i]);
        Assert.That(Stats.IsAchievementUnlocked("complete_achievements"), Is.False);
        Stats.UnlockAchievement(others[others.Length - 1]);
        Assert.That(Stats.IsAchievementUnlocked("complete_achievements"), Is.True);
    }

    [Test]
    public void StatIncrementsBelowOneAreRefused()
    {
        ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.EnemyKills, 2);
        ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.EnemyKills, 0);
        ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.EnemyKills, -5);
        Assert.That(Stats.GetStat("enemies_killed", 0), Is.EqualTo(2));
    }

    [Test]
    public void TrackerAddsUpAndReportsOldAndNewValues()
    {
        var tracker = new GameObject("Tracker").AddComponent<ZS_StatisticTracker>();
        GlobalCallbackSystem.RegisterCallback<ZS_IOnStatisticChanged>(this);
        tracker.AddStatistic("kills", 2);
        tracker.AddStatistic("kills", 3);
        Assert.That(tracker.GetStat("kills"), Is.EqualTo(5));
        Assert.That(tracker.GetStat("unknown"), Is.EqualTo(0));
        Assert.That(changes, Is.EqualTo(new[] { "kills:0->2", "kills:2->5" }));

        PlayerIdentity first = new PlayerIdentity(1), second = new PlayerIdentity(2);
        tracker.AddStatistic(first, "kills", 4);
        tracker.AddStatistic(first, "kills", 1);
        tracker.AddStatistic(second, "kills", 7);
        tracker.AddStatistic(second, "deaths", 1);
        Assert.That(tracker.GetStat(first, "kills"), Is.EqualTo(5));
        Assert.That(tracker.GetStat(new PlayerIdentity(3), "kills"), Is.EqualTo(0));
        Assert.That(tracker.GetStatAllPlayers("kills"), Is.EqualTo(12));
    }

    [Test]
    public void AchievementAssetUnlocksOnceWhenItsCountIsReachedOrPassed()
    {
        SimpleSingleton<AchievementManager>.Initialise();
        GlobalCallbackSystem.RegisterCallback<PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked>(this);
        AchievementManager.Instance.IncrementAchievement(EAchievementList.TestAchievement);
        AchievementManager.Instance.IncrementAchievement(EAchievementList.TestAchievement);
        Assert.That(Stats.IsAchievementUnlocked("test_achievement"), Is.False);
        AchievementManager.Instance.IncrementAchievement(EAchievementList.TestAchievement, 5);
        AchievementManager.Instance.IncrementAchievement(EAchievementList.TestAchievement);
        Assert.That(Stats.IsAchievementUnlocked("test_achievement"), Is.True);
        Assert.That(unlocked, Is.EqualTo(new[] { "test_achievement" }));
        Assert.Throws<KeyNotFoundException>(() => AchievementManager.Instance.IncrementAchievement(EAchievementList.Unknown));
    }
}
