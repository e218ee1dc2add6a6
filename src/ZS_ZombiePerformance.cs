/*
 * A Unity play mode performance test. For each zombie prefab and each count, it loads the
 * Benchmark scene, uncaps the frame rate, spawns that many copies at spawn square positions, waits
 * half a second, and records four seconds of frames under a named marker. It then unloads into an
 * empty scene. While the test runs, matching warnings are raised as exceptions.
 */
using NUnit.Framework;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;

public class ZS_ZombiePerformance : PerformanceTester
{
    /// <summary>
    /// Used as the ValueSource, so there is one test case per zombie gathered here, multiplied by
    /// the five counts.
    /// </summary>
    public static ZS_ZombieController[] Zombies => ZS_GlobalList.GatherAllZombies(false);

    [UnityTest]
    [Timeout(10 * 60 * 1000)]
    public IEnumerator SpawnZombies([Values(5, 250, 500, 1000, 2500)] int count, [ValueSource(nameof(Zombies))] ZS_ZombieController zombie)
    {
        Application.logMessageReceived += LogCallback;

        SceneManager.LoadScene("Benchmark", LoadSceneMode.Single);
        var scene = SceneManager.GetSceneByName("Benchmark");

        // Waits at most 100 frames for the scene to load, then fails if it still has not loaded.
        for (int timeOut = 0; !scene.isLoaded && timeOut < 100; timeOut++)
            yield return null;
        Assert.IsTrue(scene.isLoaded, "Scene not loaded");

        var options = GlobalOptionsManager.CurrentOptions;
        // Unlimited FPS and no vsync mean frame times measure the zombie load and not frame
        // pacing.
        options.gameSettings.targetFPS = GameSettings.FPSTarget.Infinite;
        options.windowSettings.vsync = false;
        GlobalOptionsManager.OnOptionsChanged(options, false, false);

        var spawnSquare = Object.FindObjectOfType<ZS_SpawnSquare>();
        Assert.IsNotNull(spawnSquare, "Couldn't find ZS_SpawnSquare");

        for (var i = 0; i < count; i++)
        {
            Object.Instantiate(zombie, spawnSquare.GetPosition(), Quaternion.identity);
        }

        // A half-second settle after spawning keeps the spawn work itself out of the measurement.
        var endTime = Time.time + 0.5f;
        while (Time.time < endTime)
            yield return null;

        // The marker name joins the prefab and the count, for example "<zombie>_250". It marks
        // frames until it is disposed after four seconds.
        using (var marker = new Marker(this, $"{zombie}_{count}"))
        {
            endTime = Time.time + 4f;
            while (Time.time < endTime)
            {
                marker.Frame();
                yield return null;
            }
        }

        // A new empty scene is made active first, because Unity will not unload the only loaded
        // scene.
        var _params = new CreateSceneParameters(LocalPhysicsMode.Physics3D);
        var tempScene = SceneManager.CreateScene("EmptyScene", _params);
        SceneManager.SetActiveScene(tempScene);
        var loadOp = SceneManager.UnloadSceneAsync("Benchmark");
        while (!loadOp.isDone)
            yield return null;

        Application.logMessageReceived -= LogCallback;
    }

    /// <summary>
    /// Only warnings are checked. A warning whose text matches any pattern in kLookForIssues is
    /// rethrown as an exception.
    /// </summary>
    void LogCallback(string condition, string stackTrace, LogType type)
    {
        switch(type)
        {
            case LogType.Warning:
                foreach (var issue in kLookForIssues)
                {
                    if (issue.Match(condition).Success)
                        throw new System.Exception(condition);
                }
                break;
            default: break;
        }
    }
    /// <summary>
    /// Matches warnings of the form "Parameter 'x' does not exist" for any name x.
    /// </summary>
    static readonly Regex[] kLookForIssues = new[]
    {
        new Regex("Parameter '.*' does not exist")
    };
}
