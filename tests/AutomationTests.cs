using System.Linq;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;

/// <summary>Automation relays, analytics and the RGB-lighting effects with no lighting device.</summary>
public class AutomationTests
{
    [SetUp]
    public void SetUp()
    {
        WorldTests.BootToMenu();
    }

    static Color AuraColour(AuraAPI aura)
    {
        return (Color)WorldTests.Get(aura, "currentColor");
    }

    static void AuraOptions(bool enabled)
    {
        OptionsContainer options = GlobalOptionsManager.CurrentOptions;
        options.gameSettings.auraEnableSupport = enabled;
        options.gameSettings.auraDefaultR = 0f;
        options.gameSettings.auraDefaultG = 0f;
        options.gameSettings.auraDefaultB = 1f;
        options.gameSettings.auraMaxAlpha = 1f;
        GlobalOptionsManager.OnOptionsChanged(options, false, false);
    }

    [Test]
    public void LightingEffectsPulseByPriorityWithNoDevice()
    {
        typeof(AuraAPI).GetMethod("Initialise", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        AuraAPI aura = Object.FindObjectOfType<AuraAPI>();
        try
        {
            AuraOptions(true);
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

            AuraOptions(false);
            AuraAPI.Effect_Berserk(true);
            EngineLoop.RunFrames(15);
            Assert.That(AuraColour(aura), Is.EqualTo(Color.blue), "no effects while support is off");
            Assert.That(TestGame.Errors, Is.Empty);
        }
        finally
        {
            AuraOptions(false);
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
