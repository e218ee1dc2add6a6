/*
 * Creates a public server on the given level at medium difficulty and starts the game, using the
 * first server manager found in the scene.
 */
using UnityEngine;

public class ZS_UIBenchmarkList : MonoBehaviour
{
    public void StartBenchmarkLevel(string levelName)
    {
        ZS_ServerManagment serverManagment = FindObjectOfType<ZS_ServerManagment>();
        serverManagment.CreateServer("Benchmark-Test", "", EServerPermission.Public, levelName, ZS_LevelInformation.Difficulty.Medium);
        serverManagment.AdminStartGame();
    }
}
