// What a level's scene holds: scenes are not written, so when a level's scene loads the host puts the level's game controllers in it.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LevelScene
{
    public static void Listen()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        foreach (ZS_LevelInformation level in ZS_GlobalList.GetAllLevels())
        {
            if (level.level == scene.name)
            {
                SceneManager.MoveGameObjectToScene((GameObject)Object.Instantiate(Resources.Load("GameControllers/GameManager")), scene);
                return;
            }
        }
    }
}
