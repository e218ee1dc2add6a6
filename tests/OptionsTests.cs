/*
 * Checks the game's options end to end: the options screen's rows, applying them, saving them to
 * options.json in the data folder, and reading them back on a restart. It also covers graphics
 * presets, listener callbacks and rebound keys. Each test boots the test game and reloads the
 * options both before and after, and teardown deletes the file, so no test inherits another's
 * settings. Reload only makes GlobalOptionsManager read the file again, while Restart rebuilds the
 * whole game on the same data folder. Tests that use the UI find rows through Row and drive
 * sliders and buttons with TestGame clicks.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OptionsTests
{
    /// <summary>
    /// Counts every graphics-options callback it receives. The tests below show that registering
    /// already delivers one call with the current settings, so counts start at 1 before any change.
    /// </summary>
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
        // Reloading after the boot makes the options in memory come from the data folder, not from
        // whatever a previous test applied.
        TestGame.Boot(1);
        Reload();
    }

    [TearDown]
    public void TearDown()
    {
        // The file is deleted first, so the reload that follows falls back to the defaults and
        // writes them out again, as AMissingOptionsFileGivesTheDefaultsAndSavesThem checks.
        File.Delete(FilePath);
        Reload();
    }

    /// <summary>As a new process would: the options are read again from the data folder.</summary>
    static void Reload()
    {
        // Without clearing sInitialised, Initialise would not read the file again; the field is
        // private and static, hence the reflection with a null target.
        typeof(GlobalOptionsManager).GetField("sInitialised", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        GlobalOptionsManager.Initialise();
    }

    /// <summary>As a new process on the same data folder: booted again to the main menu and its level, the options read anew.</summary>
    internal static void Restart()
    {
        // The folder is captured before Reset and set back after it, so the new boot reads the
        // same options.json that the run before it saved.
        string folder = Application.persistentDataPath;
        TestGame.Reset();
        Application.SetDataFolder(folder);
        // The flag is cleared as in Reload, so the new boot reads the options anew instead of
        // keeping the ones already in memory.
        typeof(GlobalOptionsManager).GetField("sInitialised", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        BootScene.Create();
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_MenuManager>() != null && ZS_GameManagerClient.Instance != null, "the main menu with its background level");
    }

    /// <summary>The options screen's shown row with this label.</summary>
    internal static ZS_OptionsEntry Row(string id)
    {
        // Row ids are the label wrapped in ${{ and }}. SingleOrDefault returns null when no such
        // row shows and throws if two do, so the assert below reports a missing row with
        // TestGame's errors attached.
        ZS_OptionsEntry row = Object.FindObjectsOfType<ZS_OptionsEntry>().SingleOrDefault(e => e.Id == "${{" + id + "}}");
        Assert.That(row, Is.Not.Null, id + " shown\n" + string.Join("\n", TestGame.Errors));
        return row;
    }

    /// <summary>The volume that the single group's mixer holds for this sound type.</summary>
    static float Volume(UnityEngine.Audio.AudioMixerGroup[] groups, SoundType type)
    {
        // GetFloat returns false when the mixer exposes no parameter with the sound type's name,
        // which fails the assert; Single throws unless the array holds exactly one group.
        Assert.That(groups.Single().audioMixer.GetFloat(type.ToString(), out float volume), type + " set");
        return volume;
    }

    /// <summary>
    /// Category buttons sit under OptionsGroup/Categories and are named Button_ followed by the
    /// category.
    /// </summary>
    static void Category(string type) => TestGame.Click("OptionsGroup/Categories/Button_" + type);

    /// <summary>The row's slider moved to the value and let go.</summary>
    internal static void SetNumber(string id, float value)
    {
        Slider slider = Row(id).transform.Find("Bottom/Slider").GetComponent<Slider>();
        // Setting value only moves the slider; the click that follows stands for letting go.
        slider.value = value;
        TestGame.Click(slider.gameObject);
    }

    [Test]
    public void SettingsChangedAndAKeyReboundOnTheOptionsScreenAreAppliedAndReadBackOnTheNextStart()
    {
        MainMenuTests.BootToMenu();
        TestGame.Click("MainMenuGroup/Options");
        EngineLoop.RunFrames(30);
        // Left steps texture quality down by one, which the restart below reads back as Medium.
        TestGame.Click(Row("UI.OPTIONS.GRAPHICS.TEXTURE_QUALITY").transform.Find("Left").gameObject);
        TestGame.Click(Row("UI.OPTIONS.WINDOW.WINDOWED").transform.Find("Button").gameObject);
        // A pointer-enter event sent straight to the row stands in for hovering over it.
        ExecuteEvents.Execute(Row("UI.OPTIONS.WINDOW.WINDOWED").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        Assert.That(TestGame.MenuObject("OptionsGroup/Tooltip/Body").GetComponent<Text>().text, Is.EqualTo("${{UI.OPTIONS.WINDOW.WINDOWED_TOOLTIP}}"), "the row under the pointer tells of itself");
        Category("Sound");
        SetNumber("UI.OPTIONS.SOUND.MAX_VOLUME", 0.25f);
        Category("Game");
        Assert.That(Object.FindObjectsOfType<ZS_OptionsEntry>().Any(e => e.Id == "${{UI.OPTIONS.GAME.CUSTOM_FPS_TARGET}}"), Is.False, "a custom target only with the target Custom");
        // From 30 past 60, 90, 120, 240 and unlimited to Custom.
        for (int i = 0; i < 6; i++) TestGame.Click(Row("UI.OPTIONS.GAME.TARGET_FPS").transform.Find("Right").gameObject);
        // A number past the slider's range is put back to its end.
        SetNumber("UI.OPTIONS.GAME.CUSTOM_FPS_TARGET", 1000f);
        // The custom target's slider ends at 240, so 1000 is shown as 240, and after Apply that
        // becomes Application.targetFrameRate.
        Assert.That(Row("UI.OPTIONS.GAME.CUSTOM_FPS_TARGET").transform.Find("Bottom/Value").GetComponent<Text>().text, Is.EqualTo("240"));
        Category("Controls");
        // Clicking Primary waits for a key. F9 is held for one Step so the capture sees it, the
        // alert's body then names the key, and Ok confirms it.
        TestGame.Click(Row("UI.OPTIONS.CONTROL.KEY_RELOAD").transform.Find("Primary").gameObject);
        Input.SetKey(KeyCode.F9, true);
        EngineLoop.Step();
        Input.SetKey(KeyCode.F9, false);
        Assert.That(AlertManager.Instance.transform.Find("Body").GetComponent<Text>().text, Is.EqualTo("F9"));
        TestGame.Click(AlertManager.Instance.transform.Find("Ok").gameObject);
        Assert.That(Row("UI.OPTIONS.CONTROL.KEY_RELOAD").transform.Find("Primary/Text").GetComponent<Text>().text, Does.Contain("F9"));
        // Its second key too: a control with both keys rebound keeps its row.
        TestGame.Click(Row("UI.OPTIONS.CONTROL.KEY_RELOAD").transform.Find("Secondary").gameObject);
        TestGame.Press(KeyCode.F10);
        TestGame.Click(AlertManager.Instance.transform.Find("Ok").gameObject);
        // The frame rate and the mixer are checked only after Apply has been clicked.
        TestGame.Click("OptionsGroup/Apply");
        Assert.That(Application.targetFrameRate, Is.EqualTo(240));
        Assert.That(Volume(SoundMixerContainer.Instance().MasterVolume, SoundType.MasterVolume), Is.EqualTo(-12.04f).Within(0.01f), "a quarter, in decibels");

        // The next start reads them back from the data folder.
        Restart();
        // Restart rebuilt the game, so these values come from options.json and not from the
        // objects of the earlier run.
        OptionsContainer options = GlobalOptionsManager.CurrentOptions;
        Assert.That(options.graphicsSettings.textureQuality, Is.EqualTo(TextureQualitySetting.Medium));
        Assert.That(options.windowSettings.windowed, Is.True);
        Assert.That(options.soundSettings.masterVolume, Is.EqualTo(0.25f));
        Assert.That(Volume(SoundMixerContainer.Instance().MasterVolume, SoundType.MasterVolume), Is.EqualTo(-12.04f).Within(0.01f));
        // With the same decibel conversion that turns the master's 0.25 into -12.04, the default
        // music 0.8 gives about -1.94 and the UI's full volume gives 0.
        Assert.That(Volume(SoundMixerContainer.Instance().Music, SoundType.MusicVolume), Is.EqualTo(-1.94f).Within(0.01f), "the default 0.8");
        Assert.That(Volume(SoundMixerContainer.Instance().UI, SoundType.UIVolume), Is.EqualTo(0f));
        Assert.That(options.gameSettings.targetFPS, Is.EqualTo(GameSettings.FPSTarget.Custom));
        Assert.That(options.gameSettings.customTargetFPS, Is.EqualTo(240));
        // Bindings are stored as InputCode and cast back to KeyCode to compare.
        Assert.That((KeyCode)options.controlsSettings[ControlsSettings.ControlType.Reload].primary.key, Is.EqualTo(KeyCode.F9));
        Assert.That((KeyCode)options.controlsSettings[ControlsSettings.ControlType.Reload].secondary.key, Is.EqualTo(KeyCode.F10));
        TestGame.Click("MainMenuGroup/Options");
        EngineLoop.RunFrames(30);
        Category("Controls");
        // A third rebinding after the restart shows that the row is still built from the loaded
        // bindings and still takes input.
        TestGame.Click(Row("UI.OPTIONS.CONTROL.KEY_RELOAD").transform.Find("Primary").gameObject);
        TestGame.Press(KeyCode.F11);
        TestGame.Click(AlertManager.Instance.transform.Find("Ok").gameObject);
        Assert.That(Row("UI.OPTIONS.CONTROL.KEY_RELOAD").transform.Find("Primary/Text").GetComponent<Text>().text, Does.Contain("F11"), "the row there after the restart, taking a third key");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void ThePauseMenusOptionsChangeAGraphicsSettingAndAKeyThatTheGameUses()
    {
        TestGame.StartSession();
        Transform window = GameObject.Find("Pause(Clone)").transform.Find("Menu/Window");
        // The first LOD-driven mesh filter found is the crate, and its current mesh name is kept
        // so the name after the change can be derived from it.
        MeshFilter crate = Object.FindObjectOfType<ZS_LODSystemMeshFilter>().GetComponent<MeshFilter>();
        string mesh = crate.sharedMesh.name;
        TestGame.Press(ControlsSettings.ControlType.PauseGame);
        // The game is paused with its control, then the pause window's Options button opens the
        // same rows that Row finds.
        TestGame.Click(window.Find("Pause/Options").gameObject);
        EngineLoop.RunFrames(30);
        TestGame.Click(Row("UI.OPTIONS.GRAPHICS.MODEL_QUALITY").transform.Find("Left").gameObject);
        EngineLoop.Step();
        // The last character of the mesh name is its LOD digit, so Crate_LOD0 must become
        // Crate_LOD1 when model quality drops one step.
        Assert.That(crate.sharedMesh.name, Is.EqualTo("Crate_LOD" + (mesh[mesh.Length - 1] - '0' + 1)), "a lower model quality: the next mesh at the same distance");
        TestGame.Click(window.Find("Options/Categories/Button_Controls").gameObject);
        // The pause control's primary key is rebound to F9 while the game is paused, so the next
        // two presses test the old key and the new one.
        TestGame.Click(Row("UI.OPTIONS.CONTROL.KEY_PAUSEGAME").transform.Find("Primary").gameObject);
        TestGame.Press(KeyCode.F9);
        TestGame.Click(AlertManager.Instance.transform.Find("Ok").gameObject);
        TestGame.Press(KeyCode.Escape);
        Assert.That(ZS_GameManagerClient.Instance.IsPaused, Is.True, "the old pause key no longer");
        TestGame.Press(KeyCode.F9);
        Assert.That(ZS_GameManagerClient.Instance.IsPaused, Is.False, "the new one resumes the game");
        // Reload reads options.json again, so the model quality found here is what was written to
        // disk rather than what was held in memory.
        Reload();
        Assert.That(GlobalOptionsManager.CurrentOptions.graphicsSettings.modelQuality, Is.EqualTo(ModelQualitySetting.Medium), "saved as the game resumed");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void APresetIsAppliedToldToListenersSavedAndLoaded()
    {
        // The listener is registered only around the changes, and the finally unregisters it, so
        // the global callback system keeps no listener from this test.
        var listener = new GraphicsListener();
        GlobalCallbackSystem.RegisterCallback<ZS_IOnGraphicsOptionsChanged>(listener);
        try
        {
            OptionsContainer options = GlobalOptionsManager.CurrentOptions;
            options.graphicsPreset = GraphicsPreset.Low;
            options.gameSettings.targetFPS = GameSettings.FPSTarget.FPS30;
            // Setting the preset to Low applies the preset's graphics values, so light quality
            // reads Low afterwards, and the FPS30 target sets Application.targetFrameRate to 30.
            GlobalOptionsManager.OnOptionsChanged(options, false, false);
            // SaveSettings writes the file that Reload reads back below.
            GlobalOptionsManager.SaveSettings();
        }
        finally { GlobalCallbackSystem.UnregisterCallback<ZS_IOnGraphicsOptionsChanged>(listener); }

        Assert.That(listener.calls, Is.EqualTo(2), "the current settings as it registered, then the preset");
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
            // Passing the current options back unchanged fires no callback, so the count stays at
            // the one delivered on registering.
            GlobalOptionsManager.OnOptionsChanged(options, false, false);
            Assert.That(listener.calls, Is.EqualTo(1), "only the current settings, as it registered");

            // Flipping a single graphics flag leaves the settings matching no preset, so the
            // preset becomes Custom and listeners get exactly one more call.
            options.graphicsSettings.playZombieAnimationOnDeath = !options.graphicsSettings.playZombieAnimationOnDeath;
            GlobalOptionsManager.OnOptionsChanged(options, false, false);
        }
        finally { GlobalCallbackSystem.UnregisterCallback<ZS_IOnGraphicsOptionsChanged>(listener); }
        Assert.That(listener.calls, Is.EqualTo(2));
        Assert.That(GlobalOptionsManager.CurrentOptions.graphicsPreset, Is.EqualTo(GraphicsPreset.Custom));
    }

    [Test]
    public void AMissingOptionsFileGivesTheDefaultsAndSavesThem()
    {
        OptionsContainer options = GlobalOptionsManager.CurrentOptions;
        options.graphicsPreset = GraphicsPreset.Low;
        // Preset Low is applied in memory only. With the file then removed, Reload falls back to
        // the defaults, whose preset is High, and writes a new file.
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
        // The primary key becomes F9 with the left shift required, and the secondary is replaced
        // by an empty Key, so neither old binding can still drive the control.
        combo.primary = new ControlsSettings.KeyCombo.Key { key = InputCode.F9, modifier_shift = ControlsSettings.KeyCombo.Key.ModifierAllowed.Left };
        combo.secondary = new ControlsSettings.KeyCombo.Key();
        options.controlsSettings[reload] = combo;
        GlobalOptionsManager.OnOptionsChanged(options, false, false);

        // The finally clears every simulated key, so a failed assert leaves nothing held for the
        // next test.
        try
        {
            Input.SetKey(oldKey, true);
            EngineLoop.Step();
            Assert.That(ZS_Input.GetButton(reload), Is.False, "the old key");
            Input.SetKey(oldKey, false);

            Input.SetKey(KeyCode.F9, true);
            EngineLoop.Step();
            Assert.That(ZS_Input.GetButton(reload), Is.False, "without the shift it asks for");
            // Shift goes down one frame after F9, and the control goes down on that frame, the
            // first on which both are held.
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
