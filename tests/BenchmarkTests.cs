using System.IO;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Benchmark mode: the benchmark script steps through the main menu's own buttons, writes its screenshots and quits.</summary>
public class BenchmarkTests
{
    static readonly string kShots = Application.dataPath + "/Screenshots";

    static ZS_BenchmarkInitialiser StartBasic()
    {
        var initialiser = new GameObject("BenchmarkInitialiser").AddComponent<ZS_BenchmarkInitialiser>();
        typeof(ZS_BenchmarkInitialiser).GetMethod("StartBenchmark", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(initialiser, new object[] { Resources.Load<ZS_BenchmarkScript>("Benchmarks/Basic") });
        return initialiser;
    }

    static string Status(ZS_BenchmarkInitialiser initialiser)
    {
        return (string)WorldTests.Get(initialiser, "currentStatus");
    }


    [Test]
    public void BenchmarkPressesTheMenusSoloAndBenchmarkButtonsThenQuitsWithItsScreenshots()
    {
        TestGame.Boot();
        Directory.CreateDirectory(kShots);
        File.WriteAllText(kShots + "/old.png", "");
        ZS_BenchmarkInitialiser initialiser = StartBasic();
        Assert.That(File.Exists(kShots + "/old.png"), Is.False, "earlier results are cleared");
        Assert.That(Status(initialiser), Does.Contain("main menu"));
        while (SceneManager.GetActiveScene().name != BootScene.kMainMenu) EngineLoop.Step();
        EngineLoop.Step();
        Assert.That(Status(initialiser), Does.Contain("Loaded into the main menu"));

        // Solo opens the offline host room; Benchmark01, the host room's ready button, readies the player.
        TestGame.RunUntil(() => ZS_ServerManagment.Instance != null, "the solo host room");
        Assert.That(PlatformIntegrationBase.Matchmaking.IsOffline);
        TestGame.RunUntil(() => ZS_ServerManagment.Instance.AllPlayersReady(), "the benchmark button pressed");
        Assert.That(Status(initialiser), Does.Contain("60 seconds"));
        Assert.That(initialiser.transform.childCount, Is.EqualTo(1), "the script runs under the initialiser");

        EngineLoop.RunFrames(60 * 40);
        Assert.That(Application.isQuitting, "the benchmark quits the game at its end");
        byte[] png = File.ReadAllBytes(kShots + "/fixed/screenshot_1.png");
        Assert.That(png[1..4], Is.EqualTo(new byte[] { 80, 78, 71 }));
        Assert.That(File.Exists(kShots + "/fixed/screenshot_8.png"), Is.True, "one before each of the six waits and one after");
        Assert.That(File.Exists(kShots + "/fixed/screenshot_9.png"), Is.False);
        Assert.That(File.Exists(kShots + "/periodic/screenshot_6.png"), Is.True);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void ButtonWithoutMenuButtonIsReportedEachFrameUntilItHasOne()
    {
        TestGame.Boot();
        ZS_BenchmarkInitialiser initialiser = StartBasic();
        while (SceneManager.GetActiveScene().name != BootScene.kMainMenu) EngineLoop.Step();
        EngineLoop.Step();
        var solo = GameObject.Find("Solo");
        Object.DestroyImmediate(solo.GetComponent<MainMenuButton>());
        EngineLoop.RunFrames(60 * 3);
        Assert.That(Status(initialiser), Does.Contain("has no ZS_MainMenuButton"));
        int reported = TestGame.Errors.Count;
        EngineLoop.RunFrames(10);
        Assert.That(TestGame.Errors.Count, Is.GreaterThanOrEqualTo(reported + 10), "retried and reported every frame");

        solo.SetActive(false);
        solo.AddComponent<MainMenuButton>();
        EngineLoop.Step();
        Assert.That(Status(initialiser), Does.Contain("Couldn't find"), "an inactive button is not found");

        solo.SetActive(true);
        EngineLoop.Step();
        Assert.That(Status(initialiser), Does.Contain("Successfully pressed"));
    }
}
