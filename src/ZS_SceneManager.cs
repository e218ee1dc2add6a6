/*
 * Loads and unloads scenes through one persistent instance, created on an empty GameObject when
 * first needed. A full scene load notifies listeners and holds activation back. It then captures a
 * screenshot for the loading screen, deactivates the current scene's roots, and lets the new scene
 * activate only once the loading screen has finished fading in. Finally it notifies completion and
 * fades the loading screen out. A game level is instead loaded additively, replacing any
 * previously loaded game level, and becomes the active scene when its load completes; its name and
 * a loading flag are recorded as crash metadata.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ZS_SceneManager : PersistentSingleton<ZS_SceneManager>
{
    /// <summary>
    /// The additively loaded game level; it stays default until the first game-level load completes
    /// and its completed callback assigns it.
    /// </summary>
    private Scene gameLevel;

    #region Logic Methods
    private void LoadSceneInternal(string level)
    {
        StartCoroutine(LoadSceneInternalCoroutine(level));
    }

    private IEnumerator LoadSceneInternalCoroutine(string level)
    {
        //Notify to cleanup whatever it is that they need to do
        if (ZS_IOnPreLoadingNewSceneHelper.ShouldCall())
        {
            ZS_IOnPreLoadingNewSceneHelper.Call();
        }

        //Start the loading up of the new level
        AsyncOperation asyncLoadLevel = SceneManager.LoadSceneAsync(level, LoadSceneMode.Single);
        // Holding activation keeps the old scene in place until the loading screen is ready to
        // cover the switch.
        asyncLoadLevel.allowSceneActivation = false;

        // Waiting for the end of the frame is required, because
        // ScreenCapture.CaptureScreenshotAsTexture must be called after rendering has finished.
        yield return new WaitForEndOfFrame();

        //Handles the screenshot
        ZS_LoadingScreen.StartLoadingScreen(ScreenCapture.CaptureScreenshotAsTexture());
        
        //Deactivate all current active scenes
        Scene activeScene = SceneManager.GetActiveScene();
        // Roots are deactivated only after the screenshot, so the captured image still shows the
        // old scene.
        foreach (GameObject root in activeScene.GetRootGameObjects())
        {
            root.SetActive(false);
        }

        // With activation held, Unity stops reporting progress at 0.9 and isDone stays false, so
        // this loop lasts at least until the fade in ends and activation is allowed.
        while (asyncLoadLevel.isDone == false)
        {
            ZS_LoadingScreen.UpdateLoadingProgress(asyncLoadLevel.progress);
            if (ZS_LoadingScreen.CanEndLoadingScreen())
            {
                asyncLoadLevel.allowSceneActivation = true;
            }

            yield return null;
        }

        //Notify complete
        if (ZS_IOnPostLoadingNewSceneHelper.ShouldCall())
        {
            ZS_IOnPostLoadingNewSceneHelper.Call();
        }

        // Because the load used Single mode, the old scene is gone by now and the fade out reveals
        // the new one.
        ZS_LoadingScreen.EndLoadingScreen();
    }

    private void UnloadSceneInternal(string level)
    {
        // Starts the unload without waiting for it; the returned operation is discarded.
        UnloadSceneCoroutine(level);
    }

    private void UnloadSceneCoroutine(string level)
    {
        SceneManager.UnloadSceneAsync(level);
    }

    #region Game Scene Logic

    private IEnumerator LoadGameSceneCoroutineInternalInternal(string level)
    {
        CrashManager.SetMetaData("GameLevel", level);
        CrashManager.SetMetaData("GameLevelLoading", "true");

        //Unload the game scene if we already have one loaded
        if (gameLevel.isLoaded)
        {
            AsyncOperation unloadingOldLevel = SceneManager.UnloadSceneAsync(gameLevel);
            // UnloadSceneAsync can return null, hence the null check before waiting on the
            // operation.
            while (unloadingOldLevel != null && unloadingOldLevel.isDone == false)
            {
                yield return null;
            }
        }

        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(level, LoadSceneMode.Additive);

        //Set the active scene once we are finished
        asyncOperation.completed += (op) =>
        {
            // The scene is looked up by the same name passed to LoadSceneAsync, then made active
            // so that new objects are created in it.
            gameLevel = SceneManager.GetSceneByName(level);
            SceneManager.SetActiveScene(gameLevel);
        };

        asyncOperation.allowSceneActivation = false;

        while (asyncOperation.isDone == false)
        {
            // Activation is allowed as soon as a held-back load reaches 0.9, so unlike LoadScene
            // this load waits on nothing else.
            if (asyncOperation.allowSceneActivation == false && asyncOperation.progress >= 0.9f)
            {
                asyncOperation.allowSceneActivation = true;
            }

            yield return null;
        }

        CrashManager.SetMetaData("GameLevelLoading", "false");
    }

    private void LoadGameSceneInternal(string name)
    {
        // StopAllCoroutines cancels every load this manager is running, including a full scene
        // load in progress, before the game-level load begins.
        StopAllCoroutines();
        StartCoroutine(LoadGameSceneCoroutineInternalInternal(name));
    }

    private IEnumerator LoadGameSceneCoroutineInternal(string name)
    {
        // Returns the enumerator without running it; the caller must drive it, for example with
        // StartCoroutine or yield return.
        return LoadGameSceneCoroutineInternalInternal(name);
    }

    #endregion
    #endregion

    #region Public Methods

    /// <summary>
    /// Kickstarts the scene manager for first time setup
    /// </summary>
    public static void Initialise()
    {
        InitialiseInternal();
    }

    /// <summary>
    /// Loads a level, replacing the levels that are currently loaded
    /// </summary>
    /// <param name="scene"></param>
    public static void LoadScene(string scene)
    {
        InitialiseInternal();
        Instance.LoadSceneInternal(scene);
    }

    private static void LoadGameScene(string scene)
    {
        InitialiseInternal();
        Instance.LoadGameSceneInternal(scene);
    }

    public static IEnumerator LoadGameSceneCoroutine(string scene)
    {
        InitialiseInternal();
        // Nothing loads until the caller iterates the returned enumerator.
        return Instance.LoadGameSceneCoroutineInternal(scene);
    }
    #endregion

    private static void InitialiseInternal()
    {
        if (Instance == null)
        {
            // Creates the manager by adding the component to a new GameObject named SceneManager,
            // rather than loading a prefab.
            new GameObject("SceneManager", typeof(ZS_SceneManager));
        }
    }

    #region Scene Management
    public static Scene ActiveGameScene()
    {
        InitialiseInternal();

        // A default Scene is returned when no game level is loaded, so callers should check
        // IsValid on the result.
        Scene scene = new Scene();

        if (Instance.gameLevel.IsValid() && Instance.gameLevel.isLoaded)
        {
            scene = Instance.gameLevel;
        }

        return scene;
    }

    public static int GetActiveSceneCount()
    {
        // Counts every loaded scene, not only game levels, and is meant for iterating with
        // GetActiveScene.
        return SceneManager.sceneCount;
    }

    public static Scene GetActiveScene(int index)
    {
        return SceneManager.GetSceneAt(index);
    }

    public static void UnloadScene(string level)
    {
        InitialiseInternal();
        Instance.UnloadSceneInternal(level);
    }

    public static Scene ActiveScene()
    {
        return SceneManager.GetActiveScene();
    }

    #endregion
}
