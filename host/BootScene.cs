// What the game's first scene holds: scenes are not written, so the host creates its objects.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public static class BootScene
{
    public const string kName = "Boot";
    public const string kMainMenu = "MainMenu";

    public static void Create()
    {
        SceneManager.SetActiveScene(SceneManager.CreateScene(kName));
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
        new GameObject("InputSystem", typeof(ZS_NewInputSystem));
        new GameObject("GlobalInitialiser", typeof(ZS_GlobalInitialiser));
        new GameObject("BenchmarkInitialiser", typeof(ZS_BenchmarkInitialiser));
        LevelScene.Listen();
        CreateIntro();
    }

    /// <summary>
    /// The intro: a video screen that plays the scene's clips (none ship) and, when they are done, changes
    /// level to the main menu. Built inactive and filled in first, as a scene's objects wake with their fields set.
    /// </summary>
    static void CreateIntro()
    {
        var intro = new GameObject("Intro");
        intro.SetActive(false);
        intro.AddComponent<Canvas>();
        var screen = new GameObject("Video", typeof(RawImage), typeof(AspectRatioFitter));
        screen.transform.SetParent(intro.transform, false);
        var changeLevel = intro.AddComponent<ZS_ChangeLevel>();
        changeLevel.levelToLoad = kMainMenu;
        var playVideo = intro.AddComponent<ZS_PlayVideo>();
        Set(playVideo, "rawImage", screen.GetComponent<RawImage>());
        Set(playVideo, "videoPlayer", intro.AddComponent<VideoPlayer>());
        var onFinished = new UnityEvent();
        onFinished.AddListener(changeLevel.ChangeLevel);
        Set(playVideo, "OnFinished", onFinished);
        intro.SetActive(true);
    }

    internal static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
