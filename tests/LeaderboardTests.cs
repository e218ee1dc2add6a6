using System.Collections.Generic;
using NUnit.Framework;
using PlatformIntegration_Stats;
using UnityEngine;

public class LeaderboardTests : IPlatformIntegration_OnLeaderboardEntriesDownloaded, IPlatformIntegration_OnLeaderboardEntryDownloaded
{
    const ZS_LevelInformation.Difficulty kEasy = ZS_LevelInformation.Difficulty.Easy;
    const EBuildType kBuild = EBuildType.Release;
    const LeaderboardManager.EGamePlayMode kSingle = LeaderboardManager.EGamePlayMode.Single;

    readonly List<LeaderboardEntryDetails> rows = new List<LeaderboardEntryDetails>();
    LeaderboardEntryDetails own;
    ZS_LevelInformation level;
    LeaderboardManager manager;

    void IPlatformIntegration_OnLeaderboardEntriesDownloaded.OnLeaderboardEntriesDownloaded(LeaderboardEntry entry, LeaderboardEntryDetails[] list, int count) => rows.AddRange(list);
    void IPlatformIntegration_OnLeaderboardEntryDownloaded.OnLeaderboardEntryDownloaded(LeaderboardEntry entry, LeaderboardEntryDetails details) => own = details;

    [SetUp]
    public void SetUp()
    {
        TestGame.Boot();
        // The manager is made once a run, as at boot; each test gets one made for this test's platform and level objects.
        typeof(SimpleSingleton<LeaderboardManager>).GetProperty("Instance").SetValue(null, null);
        SimpleSingleton<LeaderboardManager>.Initialise();
        manager = LeaderboardManager.Instance;
        level = ZS_GlobalList.GetAllLevels()[0];
        rows.Clear();
        own = null;
        GlobalCallbackSystem.RegisterCallback<IPlatformIntegration_OnLeaderboardEntriesDownloaded>(this);
        GlobalCallbackSystem.RegisterCallback<IPlatformIntegration_OnLeaderboardEntryDownloaded>(this);
    }

    [TearDown]
    public void TearDown()
    {
        GlobalCallbackSystem.UnregisterCallback<IPlatformIntegration_OnLeaderboardEntriesDownloaded>(this);
        GlobalCallbackSystem.UnregisterCallback<IPlatformIntegration_OnLeaderboardEntryDownloaded>(this);
    }

    static string Board(ZS_LevelInformation level) => new LeaderboardManager.LeaderboardEntryType(level, kEasy, kBuild, kSingle).GetName();

    [Test]
    public void ScoreUploadedAtGameOverDownloadsWithItsDetails()
    {
        manager.SetLeaderboard(level, kEasy, kBuild, kSingle, 5, 40, 100, 2);
        manager.GetLeaderboardEntries(level, kEasy, kBuild, kSingle, 0, 10);
        manager.GetLeaderboardEntry(level, kEasy, kBuild, kSingle, PlatformIntegration.Instance.GetPlayerID());
        Assert.That(rows, Is.Empty, "downloads arrive in a later frame");
        EngineLoop.Step();

        Assert.That(rows.Count, Is.EqualTo(1));
        Assert.That(rows[0].score, Is.EqualTo((5 << 24) | 40));
        Assert.That(rows[0].values, Is.EqualTo(new[] { 40, 100, 2, 5 }));
        Assert.That(own.rank, Is.EqualTo(0));
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void HigherWaveOutranksMoreKills()
    {
        PlatformService.PlatformStats.SetScore(Board(level), 7, (2 << 24) | 900000, new[] { 900000, 0, 0, 2 });
        manager.SetLeaderboard(level, kEasy, kBuild, kSingle, 3, 10, 0, 0);
        manager.GetLeaderboardEntries(level, kEasy, kBuild, kSingle, 0, 10);
        EngineLoop.Step();
        Assert.That(rows.ConvertAll(row => row.rank), Is.EqualTo(new[] { 0, 1 }));
        Assert.That(rows[0].values[3], Is.EqualTo(3));
        Assert.That(rows[1].player, Is.EqualTo(new PlayerIdentity(7)));
    }

    [Test]
    public void OutOfRangeWaveAndKillsAreClampedAndLogged()
    {
        manager.SetLeaderboard(level, kEasy, kBuild, kSingle, 300, -1, 0, 0);
        manager.GetLeaderboardEntries(level, kEasy, kBuild, kSingle, 0, 10);
        EngineLoop.Step();
        Assert.That(rows[0].score, Is.EqualTo(127 << 24));
        Assert.That(TestGame.Errors.Count, Is.EqualTo(2));
    }

    [Test]
    public void UnknownLevelDownloadsNothingAndIsLogged()
    {
        var unknown = ScriptableObject.CreateInstance<ZS_LevelInformation>();
        unknown.levelDisplayName = new LocalisedString("Unknown");
        manager.GetLeaderboardEntries(unknown, kEasy, kBuild, kSingle, 0, 10);
        EngineLoop.Step();
        Assert.That(rows, Is.Empty);
        Assert.That(TestGame.Errors, Has.Some.Contains("Failed to get leaderboard entries"));
        Assert.Throws<KeyNotFoundException>(() => manager.SetLeaderboard(unknown, kEasy, kBuild, kSingle, 1, 1, 0, 0));
    }
}
