/*
 * Two checks of benchmark mode. The first starts the built host as its own dotnet process, with a
 * 5000-frame cap, a new data folder and -benchmark=Basic. It then judges the run only from
 * outside: the exit code, the printed lines, the analytics log, and the PNG files under
 * Application.dataPath/Screenshots, a folder this process and the host share. The second replays
 * the benchmark's two clicks inside this process through MainMenuTests.BootToMenu and TestGame, so
 * the level start can be checked on live objects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using NUnit.Framework;
using UnityEngine;

/// <summary>Benchmark mode: the game started with -benchmark=Basic steps through the main menu's own buttons, writes its screenshots and quits.</summary>
public class BenchmarkTests
{
    static readonly string kShots = Application.dataPath + "/Screenshots";

    [Test]
    public void TheBenchmarkArgumentClicksThroughTheMenuThenQuitsWithItsScreenshots()
    {
        // The empty old.png stands for an earlier run's output. The directory is made first
        // because File.WriteAllText does not create missing folders.
        Directory.CreateDirectory(kShots);
        File.WriteAllText(kShots + "/old.png", "");
        // A new GUID folder for each run keeps analytics.log free of events from earlier runs.
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        // The game as host/ starts it, with the benchmark's argument on its command line.
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Host.dll")}\" 5000 --data \"{data}\" -benchmark=Basic")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        string output;
        using (Process game = Process.Start(start))
        {
            // The output is read to its end before WaitForExit, so the host never blocks on a full
            // stdout pipe while this process waits for it to exit.
            output = game.StandardOutput.ReadToEnd();
            game.WaitForExit();
            Assert.That(game.ExitCode, Is.Zero);
        }

        Assert.That(File.Exists(kShots + "/old.png"), Is.False, "earlier results are cleared");
        Assert.That(output, Does.Contain("Benchmark:Loaded into the main menu"));
        Assert.That(output, Does.Contain("Benchmark:Successfully pressed the solo button"));
        Assert.That(output, Does.Contain("Benchmark:Gonna wait 60 seconds"));
        Assert.That(File.ReadAllText(Path.Combine(data, "analytics.log")), Does.Contain("game_started {level=LEVEL.LEVEL.NAME, difficulty=Medium, permissions=Public}"),
            "the benchmark button starts its level's game");
        // If the host prints no such line, the match fails and Groups[1].Value is empty, so
        // int.Parse throws and fails the test.
        Match ran = Regex.Match(output, @"Ran (\d+) frames; active scene (\w+)");
        // 5000 is the frame cap given on the command line; a count that reached it would mean the
        // host ended the run, not the benchmark.
        Assert.That(int.Parse(ran.Groups[1].Value), Is.LessThan(5000), "the benchmark quits the game at its end");
        Assert.That(ran.Groups[2].Value, Is.EqualTo("Level"));
        byte[] png = File.ReadAllBytes(kShots + "/fixed/screenshot_1.png");
        // A range end is exclusive, so png[1..4] is bytes 1 to 3; a file shorter than four bytes
        // throws here instead of comparing.
        Assert.That(png[1..4], Is.EqualTo(new byte[] { 80, 78, 71 }));
        Assert.That(File.Exists(kShots + "/fixed/screenshot_8.png"), Is.True, "one before each of the six waits and one after");
        Assert.That(File.Exists(kShots + "/fixed/screenshot_9.png"), Is.False);
        Assert.That(File.Exists(kShots + "/periodic/screenshot_6.png"), Is.True);
        Assert.That(output, Does.Not.Contain("[Error]").And.Not.Contain("[Exception]"));
    }

    [Test]
    public void TheBenchmarkButtonAfterSoloStartsItsLevelWithThePlayerInIt()
    {
        // The script's two clicks, in the game started as host/ starts it.
        MainMenuTests.BootToMenu();
        TestGame.Click("MainMenuGroup/Solo");
        TestGame.RunUntil(() => !ZS_CCTVPending.Instance.IsPending && ZS_ServerManagment.Instance.CurrentLevel.IsLoaded(), "the solo room's level");
        // Benchmark01 is found by name only after the wait above has seen the solo room's level
        // loaded.
        TestGame.Click(GameObject.Find("Benchmark01"));
        TestGame.RunUntil(() => ZS_PlayerManagerClient.Instance != null && ZS_PlayerManagerClient.GetAllPlayers().Count == 1, "the player spawned");
        Assert.That(ZS_GameManagerClient.Instance.IsGameStarted);
        // Counting connected players catches a second player added by the solo room on top of the
        // benchmark's own.
        Assert.That(ZS_ServerManagment.Instance.GetConnectedPlayerCount(), Is.EqualTo(1), "one player, not the solo room's as well");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
