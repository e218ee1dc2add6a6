/*
 * Checks the statistics and achievements kept on the platform's stats: games played and their
 * reload after a restart, the all_maps and complete_achievements rules, the refusal of increments
 * below one, and the per-player shot counts of the rifle. The class implements both callback
 * interfaces and records each call into the changes and unlocked lists. SetUp boots and clears
 * those lists; a test that wants the calls registers itself, and TearDown unregisters it. Restart
 * keeps the data folder across a TestGame reset, so stats written before it must come back from
 * storage.
 */
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;

/// <summary>Statistics and achievements: games played, the map explorer and the complete achievement on the platform's stats, and the shots a player's rifle counts.</summary>
public class StatisticsTests : ZS_IOnStatisticChangedForPlayer, PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked
{
    /// <summary>
    /// A property, so it is read on each access; after Restart it gives the stats of the new boot.
    /// </summary>
    static PlatformIntegration_Stats.Stats Stats => PlatformIntegrationBase.Stats;
    readonly List<string> changes = new List<string>();
    readonly List<string> unlocked = new List<string>();

    /// <summary>
    /// Each change is recorded as name:old-&gt;new, the form the shot test compares against.
    /// </summary>
    void ZS_IOnStatisticChangedForPlayer.OnStatisticChangedForPlayer(PlayerIdentity player, string statName, int oldValue, int newValue) => changes.Add($"{statName}:{oldValue}->{newValue}");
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
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnStatisticChangedForPlayer>(this);
        GlobalCallbackSystem.UnregisterCallback<PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked>(this);
    }

    /// <summary>The program started again on the same data folder.</summary>
    static void Restart()
    {
        // The folder is saved before the reset and set again afterwards, so the new boot reads the
        // data the earlier run wrote. Two frames are then run.
        string folder = Application.persistentDataPath;
        TestGame.Reset();
        Application.SetDataFolder(folder);
        BootScene.Create();
        EngineLoop.RunFrames(2);
    }

    [Test]
    public void AStartedGameCountsAsPlayedAndTheNextStartReadsTheCountBack()
    {
        TestGame.StartSession();
        // Starting a session counts one game. Reading the same 1 after Restart shows that the
        // count was stored and not only held in memory.
        Assert.That(Stats.GetStat("games_played", 0), Is.EqualTo(1));
        Restart();
        Assert.That(Stats.GetStat("games_played", 0), Is.EqualTo(1));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void ExplorerUnlocksOnceEveryMapIsPlayedCountingEarlierSessions()
    {
        GlobalCallbackSystem.RegisterCallback<PlatformIntegration_Stats.IPlatformIntegration_OnAchievementUnlocked>(this);
        // Bridge, played twice, counts 2 for its own map but is still one map, so with mall and
        // bridge alone all_maps stays locked.
        ZS_GlobalStatsManager.GamePlayed("Level_mall");
        ZS_GlobalStatsManager.GamePlayed("Level_bridge");
        ZS_GlobalStatsManager.GamePlayed("Level_bridge");
        Assert.That(Stats.IsAchievementUnlocked("all_maps"), Is.False);
        Assert.That(Stats.GetStat("games_played_bridge", 0), Is.EqualTo(2), "each map counted on its own");

        // A new session in the same data folder: the maps played before are read back from the stats.
        Restart();
        // City is the only map played after the restart, so the unlock depends on the two maps
        // counted before it. The achievement callback fires exactly once.
        ZS_GlobalStatsManager.GamePlayed("Level_city");
        Assert.That(Stats.IsAchievementUnlocked("all_maps"), Is.True);
        Assert.That(unlocked, Is.EqualTo(new[] { "all_maps" }));
    }

    [Test]
    public void CompleteUnlocksWithTheLastOtherAchievementOnly()
    {
        // The eleven other achievements. All but the last are unlocked first, so
        // complete_achievements must stay locked until the eleventh is unlocked.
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
        // Only the increment of 2 lands. The 0 and the -5 leave the stat at 2, so neither an empty
        // increment nor a decrement gets through.
        ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.EnemyKills, 2);
        ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.EnemyKills, 0);
        ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.EnemyKills, -5);
        Assert.That(Stats.GetStat("enemies_killed", 0), Is.EqualTo(2));
    }

    [Test]
    public void ShotsAndHitsOfThePlayersRifleAreCountedForThePlayer()
    {
        var player = TestGame.StartSession();
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() != null && player.ItemSelection.GetCurrentWeapon().gameObject.activeInHierarchy, "the rifle drawn");
        var rifle = player.ItemSelection.GetCurrentWeapon();
        Vector3 at = player.transform.position + new Vector3(0, 0, 8);
        var zombie = ZombiesTests.SpawnInSession(EZombieType.ZombieWalking, at, 1000);
        // Registered after the zombie spawns, so only the changes that come from shooting are
        // recorded.
        GlobalCallbackSystem.RegisterCallback<ZS_IOnStatisticChangedForPlayer>(this);
        try
        {
            // The mouse kept on the zombie, kept where it stands, while the camera settles and the trigger is held.
            for (int i = 0; i < 60; i++)
            {
                zombie.transform.position = at;
                Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(at + Vector3.up));
                // The first 30 frames only aim while the camera settles; the trigger is held for
                // the last 30.
                Input.SetKey(KeyCode.Mouse0, i >= 30);
                EngineLoop.Step();
            }
        }
        finally
        {
            // Releasing the input in finally stops a held trigger from carrying into later tests
            // if a step throws.
            Input.ResetInputState();
        }
        EngineLoop.Step();

        var tracker = ZS_StatisticTracker.Instance;
        PlayerIdentity id = player.CharacterControl.Owner;
        // The magazine starts with 30 rounds, so the rounds that are gone equal the shots fired.
        int fired = 30 - rifle.Magazine.CurrentAmmo;
        Assert.That(fired, Is.GreaterThan(1));
        Assert.That(tracker.GetStat(id, ZS_WeaponBalistics.kStat_GunShot), Is.EqualTo(fired));
        Assert.That(tracker.GetStat(id, ZS_WeaponBalistics.kStat_ShotHit), Is.EqualTo(fired), "every shot hits");
        Assert.That(tracker.GetStatAllPlayers(ZS_WeaponBalistics.kStat_GunShot), Is.EqualTo(fired));
        // An identity that fired nothing reads 0.
        Assert.That(tracker.GetStat(new PlayerIdentity(3), ZS_WeaponBalistics.kStat_GunShot), Is.EqualTo(0));
        // The first four changes alternate shot and hit, so each hit is counted right after its
        // shot, with both counters starting at 0.
        Assert.That(changes.GetRange(0, 4), Is.EqualTo(new[] { "gun_shot:0->1", "shot_hit:0->1", "gun_shot:1->2", "shot_hit:1->2" }), "each change reported with its old and new value");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
