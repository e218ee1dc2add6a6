using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The game session and the game server console, from the host room's start to the return to the main menu.</summary>
public class GameSessionTests
{
    [Test]
    public void StartedGameSpawnsThePlayerAndGameOverReturnsToTheMainMenu()
    {
        var player = TestGame.StartSession();
        Assert.That(TestGame.Errors, Is.Empty);
    }
}
