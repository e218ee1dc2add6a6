// What the game's first scene holds: scenes are not written, so the host creates its objects.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class BootScene
{
    public const string kName = "Boot";

    public static void Create()
    {
        SceneManager.SetActiveScene(SceneManager.CreateScene(kName));
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
        new GameObject("InputSystem", typeof(ZS_NewInputSystem));
        new GameObject("GlobalInitialiser", typeof(ZS_GlobalInitialiser));
        LevelScene.Listen();
    }
}
