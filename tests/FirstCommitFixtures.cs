// The first commit's own NUnit fixtures live in the game assembly; these classes bring them into the test run.
using NUnit.Framework;

public class StatisticTrackerFixture : ZS_StatisticTrackerTester
{
    [SetUp] public void Boot() => TestGame.Reset();
}

public class LeaderboardCompressionFixture : LeaderboardManager.TestClass
{
    [SetUp] public void Boot() => TestGame.Reset();
}

public class ControlsSettingsFixture : ControlsSettings_Test
{
    [SetUp] public void Boot() => TestGame.Reset();
}

public class GameUtilitiesFixture : ZS_GameUtilitiesTest
{
}

public class GlobalListFixture : UnitTest_GlobalList
{
    [SetUp]
    public void Boot()
    {
        TestGame.Reset();
        if (TestContext.CurrentContext.Test.MethodName == nameof(UnitTest_PlaceablesSpawnCorrectly))
        {
            // Buildings are placed on the level's floor, which the level scene's game controllers hold.
            TestGame.Boot();
            UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GameControllers/GameManager"));
            UnityEngine.EngineLoop.Step();
        }
    }
}

public class AIMonoBehaviourSingletonFixture : ZS_AIMonoBehaviourSingleton.TestClass
{
}
