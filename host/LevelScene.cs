// What the main menu's and a level's scenes hold: scenes are not written, so when one loads the host puts its objects in it.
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
        if (scene.name == BootScene.kMainMenu)
        {
            Add("Helpers/CCTVPending", scene);
            Add("MainMenu/MenuManager", scene);
            return;
        }
        foreach (ZS_LevelInformation level in ZS_GlobalList.GetAllLevels())
        {
            if (level.level == scene.name)
            {
                // The pause requester goes before the game manager: when the level unloads it hands it the unpaused state.
                foreach (string controller in new[]
                {
                    "GameControllers/LevelInformation",
                    "GameControllers/Pause",
                    "GameControllers/Spectator",
                    "GameControllers/GameManager",
                    "GameControllers/CharacterManager",
                    "GameControllers/NavMesh",
                    "GameControllers/ZombieManager",
                    "GameControllers/HUD",
                    "GameControllers/GameOver",
                    "GameControllers/ServerConsole",
                    "GameControllers/Shop",
                    "GameControllers/BuildMode",
                    "GameControllers/SupportPlane",
                    "GameControllers/DamageManager",
                    "GameControllers/PlayerCamera",
                    "World/DecalManager",
                })
                    Add(controller, scene);
                return;
            }
        }
    }

    static void Add(string prefab, Scene scene)
    {
        SceneManager.MoveGameObjectToScene((GameObject)Object.Instantiate(Resources.Load(prefab)), scene);
    }
}
