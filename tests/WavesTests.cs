using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Waves: the wave system through a running session, the spawning logic, spawn areas, the wave data's filter and the wave HUD.</summary>
public class WavesTests
{
    static string Hud(string path) => GameObject.Find("HUD(Clone)").transform.Find(path).GetComponent<Text>().text;

    static ZS_ZombieController[] Alive() => Object.FindObjectsOfType<ZS_ZombieController>().Where(z => !z.Health.IsDead).ToArray();

    [Test]
    public void WaveStartsSpawnsInTheSpawnAreaZombiesGoForThePlayerAndTheWaveEndsWhenTheyDie()
    {
        var player = TestGame.StartSession();
        var waves = ZS_WaveSystemServer.Instance;
        // The level's starting zombies: killing them ends the start of the game and the build phase runs.
        TestGame.RunUntil(() => Alive().Length == 2, "the starting zombies");
        Assert.That(waves.CurrentWaveState(), Is.EqualTo(EWaveState.StartOfTheGame));
        foreach (var z in Alive()) z.Health.Remove();
        EngineLoop.Step();
        Assert.That(waves.CurrentWaveState(), Is.EqualTo(EWaveState.BuildPhase));
        // Every player ready cuts the build phase short: the ready key the options bind, then the countdown's last seconds.
        TestGame.Press(ControlsSettings.ControlType.ReadyPlayer);
        Assert.That(waves.CurrentWaveState(), Is.EqualTo(EWaveState.StartingWavePhase));
        TestGame.RunUntil(() => waves.CurrentWaveState() == EWaveState.WavePhase, "the first wave");
        // The spawning logic releases one zombie a frame up to the wave's count.
        TestGame.RunUntil(() => Alive().Length == waves.TotalZombieCount, "the wave's zombies");
        EngineLoop.RunFrames(2);
        Assert.That(Hud("Wave"), Is.EqualTo("Wave 1"));

        var zombies = Alive();
        Assert.That(zombies.Length, Is.GreaterThan(0));
        var area = Object.FindObjectOfType<ZS_SpawnSquare>();
        Assert.That(zombies.All(z => area.IsWithin(z.transform.position)), "spawned in the level's spawn area");
        Assert.That(Hud("ZombiesLeft"), Is.EqualTo(zombies.Length.ToString()));

        player.transform.position = new Vector3(0f, 0f, 22f);
        float before = Vector3.Distance(zombies[0].transform.position, player.transform.position);
        EngineLoop.RunFrames(60);
        Assert.That(Vector3.Distance(zombies[0].transform.position, player.transform.position), Is.LessThan(before - 0.5f), "heading for the player");

        foreach (var z in zombies) z.Health.Remove();
        EngineLoop.RunFrames(2);
        Assert.That(waves.CurrentWaveState(), Is.EqualTo(EWaveState.StartingWavePhase).Or.EqualTo(EWaveState.BuildPhase));
        Assert.That(waves.NextWave, Is.EqualTo(2));
        Assert.That(Hud("Wave"), Is.EqualTo("Wave 2"), "between waves the HUD shows the coming wave");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void DogWaveTurnsOddFifthWavesIntoOneBarkrexWorthTheWholeWave()
    {
        TestGame.StartSession();
        var waves = ZS_WaveSystemServer.Instance;
        // The wave data's filter, as the wave server runs it on the list of each coming wave.
        var dogWave = ((ZS_WaveZombieFilter[])WorldTests.Get(waves, "zombieFilters")).OfType<ZS_WaveZombieDogWave>().Single();
        foreach (int wave in new[] { 4, 10, 20 })
        {
            var info = new ZS_WaveZombieFilter.AdditionalInfo();
            var list = Enumerable.Repeat(EZombieType.ZombieWalking, 23).ToList();
            dogWave.Process(wave, list, ref info);
            Assert.That(list, Has.Count.EqualTo(23).And.All.EqualTo(EZombieType.ZombieWalking), "wave " + wave + " untouched");
        }
        foreach (int wave in new[] { 5, 15 })
        {
            var info = new ZS_WaveZombieFilter.AdditionalInfo();
            var list = Enumerable.Repeat(EZombieType.ZombieWalking, 23).ToList();
            dogWave.Process(wave, list, ref info);
            Assert.That(list, Is.EqualTo(new[] { EZombieType.ZombieSpecialBarkrex }), "wave " + wave);
            Assert.That(info.cashWorthOverrides.Single().Value.Value, Is.EqualTo(waves.GetCashWorth(EZombieType.ZombieSpecialHellDog).Value * 23).Within(1e-3), "it pays what the wave's dogs would");
            Assert.That(info.cashWorthOverrides.Single().Key, Is.EqualTo(EZombieType.ZombieSpecialBarkrex));
        }
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void WaveSizeAndZombieHealthGrowWithTheWave()
    {
        Assert.That(ZS_WaveSystemClient.GetBaseZombieHealth(0), Is.EqualTo(150));
        Assert.That(ZS_WaveSystemClient.GetBaseZombieHealth(8), Is.EqualTo(950));
        Assert.That(ZS_WaveSystemClient.GetBaseZombieHealth(9), Is.EqualTo(1045), "past wave 8 it grows by a tenth a wave");
        TestGame.StartSession();
        var waves = ZS_WaveSystemServer.Instance;
        int Count(int wave) => waves.GetWaveInformation(wave).toSpawn.Sum(t => t.amount);
        Assert.That(Count(1), Is.GreaterThan(0));
        Assert.That(Count(10), Is.GreaterThan(Count(1)));
    }

    /// <summary>The amounts of a wave by kind: exploding, walking, running, special, boss.</summary>
    static int[] WaveCounts(int wave, int players)
    {
        EZombieType[] exploding = { EZombieType.ZombieSpecialBoomer }, walking = { EZombieType.ZombieWalking }, running = { EZombieType.ZombieRunning },
            special = { EZombieType.ZombieSpecialSpitter }, boss = { EZombieType.ZombieSpecialButcher };
        var toSpawn = ZS_WaveInformation.GetWave(wave, players, 0.75f, walking, running, exploding, special, boss).toSpawn;
        return new[] { exploding, walking, running, special, boss }.Select(t => toSpawn.Where(s => s.types == t).Sum(s => s.amount)).ToArray();
    }

    [Test]
    public void SpawnCountsFollowTheWaveStageAndThePlayerCount()
    {
        // Early waves grind up by a fifth of 35 + 10 per player each wave; a twentieth explodes, a quarter of the rest runs.
        Assert.That(WaveCounts(0, 1), Is.EqualTo(new[] { 0, 7, 2, 0, 0 }), "45 * 0.2 = 9");
        Assert.That(WaveCounts(2, 2), Is.EqualTo(new[] { 2, 23, 8, 0, 0 }), "55 * 0.6 = 33");
        // From the fifth wave (zero-based) on, the base in full and specials on top, more with more players.
        Assert.That(WaveCounts(8, 5), Is.EqualTo(new[] { 4, 61, 20, 17, 0 }), "85 and 85 / 30 * 6 specials");
        // Every tenth wave brings a boss.
        Assert.That(WaveCounts(9, 1), Is.EqualTo(new[] { 2, 32, 11, 3, 1 }));
        // Past the tenth, the wave grows by 15% of its base a wave.
        Assert.That(WaveCounts(11, 1), Is.EqualTo(new[] { 4, 58, 19, 5, 0 }), "0.15 * 12 * 45 = 81");
        Assert.That(WaveCounts(19, 3), Is.EqualTo(new[] { 10, 139, 46, 26, 2 }));
    }
}
