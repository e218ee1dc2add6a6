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
        ZS_ServerManagment server = WorldTests.HostLevel();
        try
        {
            new GameObject("Analytics").AddComponent<ZS_IngameAnalytics>();
            string log = System.IO.Path.Combine(Application.persistentDataPath, "analytics.log");
            // The running wave system tells a new listener its current state: only what follows is looked at.
            System.IO.File.Delete(log);

            ZS_IOnWaveStatusChangedHelper.Call(0, 1, EWaveState.StartOfTheGame, EWaveState.BuildPhase);
            Assert.That(System.IO.File.Exists(log), Is.False, "only wave starts are recorded");

            ZS_IOnWaveStatusChangedHelper.Call(1, 2, EWaveState.BuildPhase, EWaveState.StartingWavePhase);
            ZS_IOnWaveStatusChangedHelper.Call(2, 3, EWaveState.BuildPhase, EWaveState.StartingWavePhase);
            string[] lines = System.IO.File.ReadAllLines(log);
            Assert.That(lines, Has.Length.EqualTo(2));
            Assert.That(lines[0], Does.Contain("WaveStarting {full=1_0, wave=1, player_kills=0}"));
            Assert.That(TestGame.Errors, Is.Empty);

            server.ClientDisconnect();
            server = null;
            ZS_IOnWaveStatusChangedHelper.Call(3, 4, EWaveState.BuildPhase, EWaveState.StartingWavePhase);
            Assert.That(System.IO.File.ReadAllLines(log), Has.Length.EqualTo(2), "a client does not report");
        }
        finally
        {
            if (server != null) server.ClientDisconnect();
        }
    }
}
