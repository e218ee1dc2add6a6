using System.IO;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;

public class OptionsTests
{
    class GraphicsListener : ZS_IOnGraphicsOptionsChanged
    {
        public int calls;
        public void OnGraphicsOptionsChanged(GraphicsSettings before, GraphicsSettings after) { calls++; }
    }

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "options.json"); } }

    // Every test starts and ends with this data folder's defaults, whatever an earlier test left.
    [SetUp]
    public void SetUp()
    {
        TestGame.Boot(1);
        Reload();
    }

    [TearDown]
    public void TearDown()
    {
        File.Delete(FilePath);
        Reload();
    }

    /// <summary>As a new process would: the options are read again from the data folder.</summary>
    static void Reload()
    {
        typeof(GlobalOptionsManager).GetField("sInitialised", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        GlobalOptionsManager.Initialise();
    }

    [Test]
    public void APresetIsAppliedToldToListenersSavedAndLoaded()
    {
        var listener = new GraphicsListener();
        GlobalCallbackSystem.RegisterCallback<ZS_IOnGraphicsOptionsChanged>(listener);
        try
        {
            OptionsContainer options = GlobalOptionsManager.CurrentOptions;
            options.graphicsPreset = GraphicsPreset.Low;
            options.gameSettings.targetFPS = GameSettings.FPSTarget.FPS30;
            GlobalOptionsManager.OnOptionsChanged(options, false, false);
            GlobalOptionsManager.SaveSettings();
        }
        finally { GlobalCallbackSystem.UnregisterCallback<ZS_IOnGraphicsOptionsChanged>(listener); }

        Assert.That(listener.calls, Is.EqualTo(1));
        Assert.That(Application.targetFrameRate, Is.EqualTo(30));
        Assert.That(GlobalOptionsManager.CurrentOptions.graphicsSettings.lightQuality, Is.EqualTo(LightQualitySetting.Low));

        Reload();
        Assert.That(GlobalOptionsManager.CurrentOptions.graphicsPreset, Is.EqualTo(GraphicsPreset.Low));
        Assert.That(GlobalOptionsManager.CurrentOptions.gameSettings.targetFPS, Is.EqualTo(GameSettings.FPSTarget.FPS30));
    }

    [Test]
    public void SettingsThatMatchNoPresetMakeItCustomAndUnchangedOptionsTellNobody()
    {
        var listener = new GraphicsListener();
        GlobalCallbackSystem.RegisterCallback<ZS_IOnGraphicsOptionsChanged>(listener);
        try
        {
            OptionsContainer options = GlobalOptionsManager.CurrentOptions;
            GlobalOptionsManager.OnOptionsChanged(options, false, false);
            Assert.That(listener.calls, Is.Zero);

            options.graphicsSettings.playZombieAnimationOnDeath = !options.graphicsSettings.playZombieAnimationOnDeath;
            GlobalOptionsManager.OnOptionsChanged(options, false, false);
        }
        finally { GlobalCallbackSystem.UnregisterCallback<ZS_IOnGraphicsOptionsChanged>(listener); }
        Assert.That(listener.calls, Is.EqualTo(1));
        Assert.That(GlobalOptionsManager.CurrentOptions.graphicsPreset, Is.EqualTo(GraphicsPreset.Custom));
    }

    [Test]
    public void AMissingOptionsFileGivesTheDefaultsAndSavesThem()
    {
        OptionsContainer options = GlobalOptionsManager.CurrentOptions;
        options.graphicsPreset = GraphicsPreset.Low;
        GlobalOptionsManager.OnOptionsChanged(options, false, false);
        File.Delete(FilePath);
        Reload();
        Assert.That(GlobalOptionsManager.CurrentOptions.graphicsPreset, Is.EqualTo(GraphicsPreset.High));
        Assert.That(File.Exists(FilePath));
    }

    [Test]
    public void AReboundKeyDrivesItsControlAndTheOldKeyNoLonger()
    {
        var reload = ControlsSettings.ControlType.Reload;
        OptionsContainer options = GlobalOptionsManager.CurrentOptions;
        KeyCode oldKey = (KeyCode)options.controlsSettings[reload].primary.key;
        ControlsSettings.KeyCombo combo = options.controlsSettings[reload];
        combo.primary = new ControlsSettings.KeyCombo.Key { key = InputCode.F9, modifier_shift = ControlsSettings.KeyCombo.Key.ModifierAllowed.Left };
        combo.secondary = new ControlsSettings.KeyCombo.Key();
        options.controlsSettings[reload] = combo;
        GlobalOptionsManager.OnOptionsChanged(options, false, false);

        try
        {
            Input.SetKey(oldKey, true);
            EngineLoop.Step();
            Assert.That(ZS_Input.GetButton(reload), Is.False, "the old key");
            Input.SetKey(oldKey, false);

            Input.SetKey(KeyCode.F9, true);
            EngineLoop.Step();
            Assert.That(ZS_Input.GetButton(reload), Is.False, "without the shift it asks for");
            Input.SetKey(KeyCode.LeftShift, true);
            EngineLoop.Step();
            Assert.That(ZS_Input.GetButtonDown(reload), Is.True);
            EngineLoop.Step();
            Assert.That(ZS_Input.GetButtonDown(reload), Is.False, "down only on the frame it went down");
            Assert.That(ZS_Input.GetButton(reload), Is.True);
        }
        finally { Input.ResetInputState(); }
    }
}
