using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The game session and the game server console, from the host room's start to the return to the main menu.</summary>
public class GameSessionTests
{
    [Test]
    public void StartedGameSpawnsThePlayerAndItsDeathEndsTheGameBackInTheMainMenu()
    {
        var player = TestGame.StartSession();
        Assert.That(ZS_GameManagerClient.Instance.IsGameStarted);
        Assert.That(ZS_PlayerManagerClient.GetAllPlayers(), Is.EqualTo(new[] { player }));
        Assert.That(player.CharacterControl.Owner.IsCurrent, "the host's own player");
        Assert.That(SceneManager.GetSceneByName(BootScene.kMainMenu).isLoaded, Is.False, "the host room's scene is gone");

        player.Health.Remove();
        EngineLoop.RunFrames(60);
        Assert.That(ZS_ServerManagment.Instance, Is.Not.Null, "the game over shows for a while");
        TestGame.RunUntil(() => SceneManager.GetSceneByName(BootScene.kMainMenu).isLoaded, "the main menu");

        Assert.That(ZS_ServerManagment.Instance, Is.Null, "the game's lobby is left");
        Assert.That(PlatformIntegrationBase.Matchmaking.IsConnected, Is.False);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
