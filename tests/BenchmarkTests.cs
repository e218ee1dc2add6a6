using System.IO;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Benchmark mode: the benchmark script steps through the menu and writes its screenshots.</summary>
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
    public void BenchmarkWaitsForTheMenuPressesItsButtonsAndWritesScreenshots()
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

        // The main menu's buttons, as its scene holds them.
        int solo = 0, benchmark = 0;
        new GameObject("Solo", typeof(MainMenuButton)).GetComponent<MainMenuButton>().ClickEvent.AddListener(() => solo++);
        new GameObject("Benchmark01", typeof(MainMenuButton)).GetComponent<MainMenuButton>().ClickEvent.AddListener(() => benchmark++);
        EngineLoop.RunFrames(60 * 9);
        Assert.That(solo, Is.EqualTo(1));
        Assert.That(benchmark, Is.EqualTo(1));
        Assert.That(Status(initialiser), Does.Contain("60 seconds"));
        Assert.That(initialiser.transform.childCount, Is.EqualTo(1), "the script runs under the initialiser");

        byte[] png = File.ReadAllBytes(kShots + "/fixed/screenshot_1.png");
        Assert.That(png[1..4], Is.EqualTo(new byte[] { 80, 78, 71 }));
        Assert.That(File.Exists(kShots + "/fixed/screenshot_2.png"), Is.True);
        Assert.That(File.Exists(kShots + "/periodic/screenshot_0.png"), Is.True);
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ButtonWithoutMenuButtonIsReportedEachFrameUntilItHasOne()
    {
        TestGame.Boot();
        ZS_BenchmarkInitialiser initialiser = StartBasic();
        while (SceneManager.GetActiveScene().name != BootScene.kMainMenu) EngineLoop.Step();
        var solo = new GameObject("Solo");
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
