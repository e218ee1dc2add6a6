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
                    "GameControllers/Shop",
                    "GameControllers/BuildMode",
                    "GameControllers/ShopScreen",
                    "GameControllers/BuildModeScreen",
                    "GameControllers/SupportMenu",
                    "GameControllers/SupportPlane",
                    "GameControllers/DamageManager",
                    "GameControllers/PlayerCamera",
                    "World/DecalManager",
                    "World/WeatherSystem",
                    "World/Lights",
                    "World/Elevator",
                    "World/Carousel",
                    "World/Crate",
                    "World/Building",
                    "World/BarkrexSpawnPoints",
                    "World/NoBuildZone",
                    "World/InitialBuilding",
                    "World/Props",
                })
                    Add(controller, scene);
                // The build grid reads the building manager's limits and the level's heights, which other objects of the scene hold: set before it wakes.
                var grid = ((GameObject)Object.Instantiate(Resources.Load("World/BuildGrid"))).GetComponent<ZS_BuildingManagerGrid>();
                SceneManager.MoveGameObjectToScene(grid.gameObject, scene);
                BootScene.Set(grid, "buildingManager", ZS_BuildingManager.Instance);
                BootScene.Set(grid, "heightInformation", ZS_HeightInformation.Instance);
                grid.gameObject.SetActive(true);
                return;
            }
        }
    }

    // The screens that show the local player: the level's scene holds them in the HUD's player UI, which the HUD manager gives the player.
    static readonly string[] kPlayerScreens = { "GameControllers/ShopScreen", "GameControllers/BuildModeScreen", "GameControllers/SupportMenu" };

    static void Add(string prefab, Scene scene)
    {
        if (System.Array.IndexOf(kPlayerScreens, prefab) >= 0) Object.Instantiate(Resources.Load(prefab), Object.FindObjectOfType<ZS_HUDManager>().GetComponentInChildren<ZS_PlayerUI>(true).transform);
        else SceneManager.MoveGameObjectToScene((GameObject)Object.Instantiate(Resources.Load(prefab)), scene);
    }
}
