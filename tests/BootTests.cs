/*
 * Boot checks at two depths. RunHost starts the built Host.dll in its own dotnet process, for a
 * given number of frames and against a private data folder, and returns everything it printed. The
 * first test runs it twice on one folder and rewrites options.json between the runs, to see that
 * the second run reads back what the first saved. The other tests boot inside this process with
 * TestGame.Boot and inspect singletons, scenes and the loading screen directly.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BootTests
{
    static string RunHost(string data, int frames)
    {
        // Host.dll is a relative path, which resolves only because WorkingDirectory is the test's
        // base directory. The --data path is quoted so a folder with spaces stays one argument.
        var info = new ProcessStartInfo("dotnet", $"Host.dll {frames} --data \"{data}\"")
        {
            WorkingDirectory = System.AppContext.BaseDirectory,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using Process host = Process.Start(info);
        // Standard output comes first, then standard error, so the log is not in time order across
        // the two streams.
        string log = host.StandardOutput.ReadToEnd() + host.StandardError.ReadToEnd();
        host.WaitForExit();
        // The whole log is the failure message, so a crash shows the host's own output.
        Assert.That(host.ExitCode, Is.Zero, log);
        return log;
    }

    [Test]
    public void StartCommandBootsToTheMainMenuAndASecondRunReadsBackWhatTheFirstSaved()
    {
        // One fresh folder, shared by both runs below.
        string data = Path.Combine(Path.GetTempPath(), "game-tests", "host-" + System.Guid.NewGuid().ToString("N"));
        string first = RunHost(data, 120);
        Assert.That(first, Does.Contain("Scene loaded: MainMenu"));
        // The main menu shows the last selected level behind it: that level's scene is the active one.
        Assert.That(first, Does.Contain("Scene loaded: Level (Additive)").And.Contain("active scene Level"));
        Assert.That(first, Does.Not.Contain("Exception"));
        // Each file name is only looked for in the log; the files' contents are not checked here.
        Assert.That(first, Does.Contain("UserData.json").And.Contain("skill.save").And.Contain("options.json"));

        // Low graphics saved between the runs must come back as the Low preset.
        string options = Path.Combine(data, "options.json");
        // Everything else the first run saved is kept; only options.graphicsSettings is swapped
        // for the shipped Low preset's "settings" object. If either key is missing, the JObject
        // indexer gives null and the chained access throws.
        JObject saved = JObject.Parse(File.ReadAllText(options));
        saved["options"]["graphicsSettings"] = JObject.Parse(File.ReadAllText(
            Path.Combine(System.AppContext.BaseDirectory, "Resources", "Options", "GraphicsSettings_Low.json")))["settings"];
        File.WriteAllText(options, saved.ToString());

        // Same data folder, so this run starts from the first run's files plus the edited options.
        string second = RunHost(data, 120);
        Assert.That(second, Does.Contain("graphics preset Low"));
        Assert.That(second, Does.Not.Contain("Saving"), "user data and skills are read back, not made anew");
        Assert.That(second, Does.Contain("active scene Level"));
    }

    [Test]
    public void BootStartsEverySystem()
    {
        // Every singleton below must already exist when TestGame.Boot(1) returns; none of them is
        // waited for.
        TestGame.Boot(1);
        Assert.That(TestGame.Errors, Is.Empty);
        Assert.That(ZS_GlobalInitialiser.Instance, Is.Not.Null);
        Assert.That(ZS_GlobalStatsManager.Instance, Is.Not.Null, "stats");
        Assert.That(SimpleSingleton<UserDataManager>.Instance?.UserData, Is.Not.Null, "user data");
        Assert.That(SimpleSingleton<LeaderboardManager>.Instance, Is.Not.Null, "leaderboards");
        Assert.That(PlatformIntegration.Instance, Is.Not.Null, "platform");
        // Any language but NONE counts as localisation having started.
        Assert.That(LocalisationManager.CurrentLanguage, Is.Not.EqualTo(LocalisationLanguageTypes.ELanguage.NONE), "localisation");
        Assert.That(SimpleSingleton<ZS_GlobalList>.Instance, Is.Not.Null, "global lists");
        Assert.That(ZS_SceneManager.Instance, Is.Not.Null, "scene manager");
        Assert.That(ZS_Input.Instance, Is.Not.Null, "input");
        Assert.That(AlertManager.Instance, Is.Not.Null, "alerts");
        Assert.That(ZS_NewInputSystem.Instance, Is.Not.Null, "input system");
        // A bound primary key for Reload shows that the control settings were filled in, whether
        // from defaults or from a save.
        Assert.That(GlobalOptionsManager.CurrentOptions.controlsSettings[ControlsSettings.ControlType.Reload].primary.key, Is.Not.EqualTo(InputCode.None), "options");
    }

    [Test]
    public void TheIntroChangesLevelToTheMainMenuBehindTheLoadingScreen()
    {
        TestGame.Boot(5);
        // The new scene waits for the loading screen to fade in; the boot scene is hidden meanwhile.
        Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo(BootScene.kName));
        Assert.That(GameObject.Find("Intro"), Is.Null, "the old scene's objects are hidden under the loading screen");
        Assert.That(ZS_LoadingScreen.Instance.gameObject.activeSelf);

        // Over these 120 further frames, the main menu's scene must load and the loading screen
        // must go inactive again.
        EngineLoop.RunFrames(120);
        Assert.That(SceneManager.GetSceneByName(BootScene.kMainMenu).isLoaded);
        Assert.That(ZS_LoadingScreen.Instance.gameObject.activeSelf, Is.False, "the loading screen fades out");
        Assert.That(ZS_GlobalInitialiser.Instance, Is.Null, "the boot scene is gone");
        Assert.That(ZS_SceneManager.Instance, Is.Not.Null, "kept across the change");
        Assert.That(ZS_NewInputSystem.Instance, Is.Not.Null, "kept across the change");
        Assert.That(TestGame.Errors, Is.Empty);
    }
}
