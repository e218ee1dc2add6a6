/*
 * Tests the leaderboard in three ways: the screen showing the score a finished session wrote under
 * its level, difficulty and play mode filters, ranking by wave over kills, and clamping of
 * out-of-range values. The fixture registers itself as the receiver of both download callbacks,
 * collecting listed entries into rows and the player's own entry into own. SetUp clears both and
 * registers, and TearDown unregisters so that later tests no longer feed this instance. A query is
 * requested, then one engine step lets its callback arrive before the assertions read rows.
 */
using System.Collections.Generic;
using NUnit.Framework;
using PlatformIntegration_Stats;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardTests : IPlatformIntegration_OnLeaderboardEntriesDownloaded, IPlatformIntegration_OnLeaderboardEntryDownloaded
{
    /// <summary>
    /// These fixed filters are shared by Board and every manager call, so a score written and a
    /// score queried land on the same board.
    /// </summary>
    const ZS_LevelInformation.Difficulty kEasy = ZS_LevelInformation.Difficulty.Easy;
    const EBuildType kBuild = EBuildType.Release;
    const LeaderboardManager.EGamePlayMode kSingle = LeaderboardManager.EGamePlayMode.Single;

    readonly List<LeaderboardEntryDetails> rows = new List<LeaderboardEntryDetails>();
    LeaderboardEntryDetails own;
    ZS_LevelInformation level;
    LeaderboardManager manager;

    /// <summary>
    /// Appends rather than replaces, so entries from several downloads in one test pile up until
    /// SetUp clears them.
    /// </summary>
    void IPlatformIntegration_OnLeaderboardEntriesDownloaded.OnLeaderboardEntriesDownloaded(LeaderboardEntry entry, LeaderboardEntryDetails[] list, int count) => rows.AddRange(list);
    void IPlatformIntegration_OnLeaderboardEntryDownloaded.OnLeaderboardEntryDownloaded(LeaderboardEntry entry, LeaderboardEntryDetails details) => own = details;

    [SetUp]
    public void SetUp()
    {
        // The boot makes the manager for this test's platform and level objects.
        TestGame.Boot();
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

    /// <summary>
    /// Builds the board name from the level under the fixed filters, so a score set directly on the
    /// platform stats shows up in the manager's query for the same level.
    /// </summary>
    static string Board(ZS_LevelInformation level) => new LeaderboardManager.LeaderboardEntryType(level, kEasy, kBuild, kSingle).GetName();

    /// <summary>
    /// Looks up a named direct child of the row and returns its Text, which holds that column's
    /// shown value.
    /// </summary>
    static Text Field(ZS_LeaderboardEntry entry, string name) => entry.transform.Find(name).GetComponent<Text>();

    [Test]
    public void TheLeaderboardScreenShowsTheScoreAFinishedGameWroteUnderItsFilters()
    {
        var player = TestGame.StartSession();
        int wave = ZS_WaveSystemClient.Instance.CurrentWave;
        player.Health.Remove();
        // The game over shows for ten seconds.
        EngineLoop.RunFrames(300);
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_MenuManager>() != null, "the main menu after the game over");
        TestGame.Click("MainMenuGroup/Leaderboard");
        EngineLoop.RunFrames(3);

        // The screen opens on the last game's level, difficulty and play mode.
        ZS_LeaderboardEntry[] rows = TestGame.MenuObject("LeaderboardGroup/List/Entries").GetComponentsInChildren<ZS_LeaderboardEntry>();
        // The screen keeps ten row objects whether or not they are filled, and an unused row has
        // its name field disabled, which is how the one-row check below works.
        Assert.That(rows.Length, Is.EqualTo(10));
        Assert.That(Field(rows[0], "Name").enabled, Is.True);
        Assert.That(Field(rows[0], "Name").text, Is.EqualTo(PlatformIntegration.Instance.GetPlayerName()));
        Assert.That(Field(rows[0], "Wave").text, Is.EqualTo(wave.ToString()));
        Assert.That(Field(rows[0], "Kills").text, Is.EqualTo("0"));
        Assert.That(Field(rows[0], "Class").text, Is.EqualTo("Soldier"));
        Assert.That(Field(rows[1], "Name").enabled, Is.False, "one game, one row");
        // The local player's row shows rank 1, while downloaded entries number their ranks from 0,
        // as the ranking test shows.
        Assert.That(Field(TestGame.MenuObject("LeaderboardGroup/LocalPlayer").GetComponent<ZS_LeaderboardEntry>(), "Rank").text, Is.EqualTo("1"));

        // The other play mode's board holds nothing.
        TestGame.Click("LeaderboardGroup/PlayMode");
        // The second button in the opened play mode list is the multiplayer mode, as the label
        // check below confirms.
        TestGame.Click(TestGame.MenuObject("LeaderboardGroup/PlayMode/Window").GetComponentsInChildren<MainMenuButton>()[1].gameObject);
        EngineLoop.RunFrames(3);
        Assert.That(TestGame.MenuObject("LeaderboardGroup/PlayMode/Current").GetComponent<Text>().text, Is.EqualTo("${{PLAY_MODE.MULTI}}"));
        Assert.That(TestGame.MenuObject("LeaderboardGroup/PlayMode/Window").activeSelf, Is.False, "the choice closes the list");
        // rows still holds the same ten row objects, now refilled for the multiplayer filter,
        // which has no entry.
        Assert.That(Field(rows[0], "Name").enabled, Is.False);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void HigherWaveOutranksMoreKills()
    {
        // The score packs wave above bit 24 and kills below it: player 7 gets wave 2 with 900000
        // kills, 2 << 24 | 900000 = 34454432, while our own entry below gets wave 3 and 10 kills,
        // 3 << 24 | 10 = 50331658, so it ranks first despite far fewer kills.
        PlatformService.PlatformStats.SetScore(Board(level), 7, (2 << 24) | 900000, new[] { 900000, 0, 0, 2 });
        manager.SetLeaderboard(level, kEasy, kBuild, kSingle, 3, 10, 0, 0);
        manager.GetLeaderboardEntries(level, kEasy, kBuild, kSingle, 0, 10);
        EngineLoop.Step();
        Assert.That(rows.ConvertAll(row => row.rank), Is.EqualTo(new[] { 0, 1 }));
        // Index 3 of the detail values holds the wave, 3 for our own entry.
        Assert.That(rows[0].values[3], Is.EqualTo(3));
        Assert.That(rows[1].player, Is.EqualTo(new PlayerIdentity(7)));
    }

    [Test]
    public void OutOfRangeWaveAndKillsAreClampedAndLogged()
    {
        manager.SetLeaderboard(level, kEasy, kBuild, kSingle, 300, -1, 0, 0);
        manager.GetLeaderboardEntries(level, kEasy, kBuild, kSingle, 0, 10);
        EngineLoop.Step();
        // Wave 300 is clamped to 127 and kills of -1 to 0, so the packed score is exactly 127 <<
        // 24, and each clamp logs one error.
        Assert.That(rows[0].score, Is.EqualTo(127 << 24));
        Assert.That(TestGame.Errors.Count, Is.EqualTo(2));
    }
}
