using System.Linq;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Automation relays, analytics and the RGB-lighting effects with no lighting device.</summary>
public class AutomationTests
{
    /// <summary>
    /// The start as host/Program.cs makes it: the boot scene, then the game's methods marked to run once the first scene
    /// loaded (the lighting effects make their own object there), then frames until the main menu shows.
    /// </summary>
    static void BootAsTheHost()
    {
        TestGame.Reset();
        BootScene.Create();
        foreach (MethodInfo method in typeof(AuraAPI).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        {
            var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
            if (attribute != null && attribute.loadType == RuntimeInitializeLoadType.AfterSceneLoad) method.Invoke(null, null);
        }
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_MenuManager>() != null && ZS_GameManagerClient.Instance != null, "the main menu");
    }

    static Color AuraColour(AuraAPI aura)
    {
        return (Color)WorldTests.Get(aura, "currentColor");
    }

    [Test]
    public void LightingEffectsSetOnTheOptionsScreenPulseByPriorityWithNoDevice()
    {
        BootAsTheHost();
        AuraAPI aura = Object.FindObjectOfType<AuraAPI>();
        GameSettings before = GlobalOptionsManager.CurrentOptions.gameSettings;
        bool enabled = before.auraEnableSupport;
        float r = before.auraDefaultR, g = before.auraDefaultG, b = before.auraDefaultB;
        try
        {
            // The options screen's game settings: support on, a blue default colour, applied.
            TestGame.Click("MainMenuGroup/Options");
            EngineLoop.RunFrames(30);
            TestGame.Click("OptionsGroup/Categories/Button_Game");
            TestGame.Click(OptionsTests.Row("UI.OPTIONS.GAME.AURA_ENABLE").transform.Find("Button").gameObject);
            OptionsTests.SetNumber("UI.OPTIONS.GAME.AURA_ENABLE_RED", 0f);
            OptionsTests.SetNumber("UI.OPTIONS.GAME.AURA_ENABLE_BLUE", 1f);
            TestGame.Click("OptionsGroup/Apply");
            EngineLoop.Step();
            Assert.That(AuraColour(aura), Is.EqualTo(Color.blue), "the default colour");

            AuraAPI.Effect_Berserk(true);
            EngineLoop.RunFrames(15);
            Assert.That(AuraColour(aura).r, Is.GreaterThan(0.9f), "berserk pulses red");

            AuraAPI.Effect_Invulnerability(true);
            EngineLoop.RunFrames(15);
            Assert.That(AuraColour(aura).g, Is.GreaterThan(0.9f), "invulnerability outranks berserk");

            AuraAPI.Effect_Invulnerability(false);
            EngineLoop.RunFrames(2);
            Assert.That(AuraColour(aura).g, Is.LessThan(0.1f), "back to berserk");

            AuraAPI.Effect_Berserk(false);
            EngineLoop.RunFrames(2);
            Assert.That(AuraColour(aura), Is.EqualTo(Color.blue));

            AuraAPI.Effect_TakeDamageZombie();
            EngineLoop.RunFrames(40);
            Assert.That(AuraColour(aura), Is.EqualTo(Color.blue), "a hit flash ends by itself");

            TestGame.Click(OptionsTests.Row("UI.OPTIONS.GAME.AURA_ENABLE").transform.Find("Button").gameObject);
            TestGame.Click("OptionsGroup/Apply");
            AuraAPI.Effect_Berserk(true);
            EngineLoop.RunFrames(15);
            Assert.That(AuraColour(aura), Is.EqualTo(Color.blue), "no effects while support is off");
            Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
        }
        finally
        {
            // The options outlive the test in this process: they go back to what they were.
            OptionsContainer options = GlobalOptionsManager.CurrentOptions;
            options.gameSettings.auraEnableSupport = enabled;
            options.gameSettings.auraDefaultR = r;
            options.gameSettings.auraDefaultG = g;
            options.gameSettings.auraDefaultB = b;
            GlobalOptionsManager.OnOptionsChanged(options, false, false);
        }
    }

    [Test]
    public void HostRecordsEachWaveStartInTheAnalyticsLog()
    {
        // The game manager's analytics, in a solo session that the build phase's countdown takes to its first wave.
        TestGame.StartSession();
        BuildModeTests.ToBuildPhase();
        string log = System.IO.Path.Combine(Application.persistentDataPath, "analytics.log");
        Assert.That(System.IO.File.ReadAllText(log), Does.Not.Contain("WaveStarting"), "only wave starts are recorded");
        for (int i = 0; i < 60 * 40 && ZS_WaveSystemClient.Instance.CurrentWaveState != EWaveState.StartingWavePhase; i++) EngineLoop.Step();
        string[] lines = System.IO.File.ReadAllLines(log).Where(line => line.Contains("WaveStarting")).ToArray();
        Assert.That(lines, Has.Length.EqualTo(1));
        Assert.That(lines[0], Does.EndWith("WaveStarting {full=0_0, wave=0, player_kills=0}"));
        Assert.That(TestGame.Errors, Is.Empty);
    }
}
