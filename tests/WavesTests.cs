using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Waves: the wave system through a running session, the spawning logic, spawn areas, wave filters and the wave HUD.</summary>
public class WavesTests
{
    static string Hud(string path) => GameObject.Find("HUD(Clone)").transform.Find(path).GetComponent<Text>().text;

    static ZS_ZombieController[] Alive() => Object.FindObjectsOfType<ZS_ZombieController>().Where(z => !z.Health.IsDead).ToArray();

    [Test]
    public void WaveStartsSpawnsInTheSpawnAreaZombiesGoForThePlayerAndTheWaveEndsWhenTheyDie()
    {
        var player = TestGame.StartSession();
        var waves = ZS_WaveSystemServer.Instance;
        // The level's starting zombies: killing them ends the start of the game and the countdown runs.
        TestGame.RunUntil(() => Alive().Length == 2, "the starting zombies");
        Assert.That(waves.CurrentWaveState(), Is.EqualTo(EWaveState.StartOfTheGame));
        foreach (var z in Alive()) z.Health.Remove();
        EngineLoop.Step();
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
        float before = zombies[0].transform.position.z;
        EngineLoop.RunFrames(60);
        Assert.That(zombies[0].transform.position.z, Is.LessThan(before - 0.5f), "heading for the player");

        foreach (var z in zombies) z.Health.Remove();
        EngineLoop.RunFrames(2);
        Assert.That(waves.CurrentWaveState(), Is.EqualTo(EWaveState.StartingWavePhase).Or.EqualTo(EWaveState.BuildPhase));
        Assert.That(waves.NextWave, Is.EqualTo(2));
        Assert.That(Hud("Wave"), Is.EqualTo("Wave 2"), "between waves the HUD shows the coming wave");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
