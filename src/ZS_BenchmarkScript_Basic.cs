/*
 * Walks the menus through a fixed script and takes screenshots along the way. Two coroutines run
 * at the same time: one saves a screenshot every 5 seconds into periodic with no end, while the
 * other waits for the main menu scene, clicks the configured buttons by GameObject name, saves
 * screenshots into fixed at set points and then quits the application. Each coroutine keeps its
 * own counter, and since they write to different subfolders their file names do not collide.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ZS_BenchmarkScript_Basic : ZS_BenchmarkScript
{
    [SerializeField]
    private string mainMenuName = "MainMenu";
    [SerializeField]
    private string benchmarksButtonName = "Solo";
    [SerializeField]
    private string specificBenchmarkButtonName = "Benchmark01";
    protected override void OnStartBenchmark()
    {
        base.OnStartBenchmark();

        StartCoroutine(Benchmark());
        StartCoroutine(ScreenShots());
    }

    private IEnumerator ScreenShots()
    {
        var index = 0;
        while (true)
        {
            yield return new WaitForSeconds(5.0f);
            TakeScreenshot("periodic", $"screenshot_{index++}");
        }
    }

    private IEnumerator Benchmark()
    {
        var index = 0;
        updateStatus("Starting benchmark stuff", StatusType.Info);
        updateStatus("Waiting until we are loaded into the main menu", StatusType.Info);
        // Polls every frame until the active scene is the one named by mainMenuName.
        yield return new WaitUntil(() => ZS_SceneManager.ActiveScene().name == mainMenuName);
        updateStatus("Loaded into the main menu", StatusType.Info);
        
        // Waits one extra frame after the scene switch before continuing.
        yield return null;
        updateStatus("Waiting few seconds", StatusType.Info);
        yield return new WaitForSeconds(2.0f);
        TakeScreenshot("fixed", $"screenshot_{index++}");

        updateStatus("Clicking the solo button", StatusType.Info);     
        // Yielding the nested enumerator makes this coroutine wait until the button has actually
        // been clicked.
        yield return ClickZSButton(benchmarksButtonName);

        updateStatus("Successfully pressed the solo button, now gonna wait few seconds", StatusType.Info);
        yield return new WaitForSeconds(5.0f);
        TakeScreenshot("fixed", $"screenshot_{index++}");

        updateStatus("Gonna press specific benchmark button now", StatusType.Info);
        yield return ClickZSButton(specificBenchmarkButtonName);

        updateStatus("Gonna wait 60 seconds and then we'll exit the game", StatusType.Info);

        // Runs six times (wait 0 to 25 in steps of 5), so together with the final shot below it
        // saves seven screenshots over about 30 seconds.
        for (var wait = 0.0f; wait < 30.0f; wait += 5.0f)
        {
            TakeScreenshot("fixed", $"screenshot_{index++}");
            yield return new WaitForSeconds(5.0f);
        }
        TakeScreenshot("fixed", $"screenshot_{index++}");
        Application.Quit(0);

    }

    private IEnumerator ClickZSButton(string name)
    {
        // Retries every frame until the object exists, is active and has a MainMenuButton, logging
        // an error on each failed frame; there is no limit on retries.
        while (true)
        {
            GameObject button = GameObject.Find(name);
            if (button != null)
            {
                if (button.activeInHierarchy)
                {
                    var zsButton = button.GetComponent<MainMenuButton>();
                    if (zsButton != null)
                    {
                        // As UnityPointer is not used for anything, we can just set it to null
                        zsButton.OnPointerClick(null);
                        break;
                    }
                    else
                    {
                        updateStatus($"The given button {name} has no ZS_MainMenuButton component", StatusType.Error);
                        yield return null;
                    }
                }
                else
                {
                    updateStatus($"The given button {name} is not active in the scene", StatusType.Error);
                    yield return null;
                }
            }
            else
            {
                updateStatus($"Couldn't find the solo button named {name}", StatusType.Error);
                yield return null;
            }
        }
    }
}
