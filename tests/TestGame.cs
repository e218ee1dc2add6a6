using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Starts the game for a test as the host does: a fresh data folder, the boot scene, frames.
/// Logged errors and exceptions are kept so a test can check that none happened.
/// </summary>
public static class TestGame
{
    public static readonly List<string> Errors = new List<string>();
    static bool sListening;

    /// <summary>A fresh engine and an empty data folder; no game system started.</summary>
    public static void Reset()
    {
        Application.writeLogToConsole = false;
        if (!sListening)
        {
            sListening = true;
            Application.logMessageReceived += (condition, stackTrace, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
                    Errors.Add(type + ": " + condition + "\n" + stackTrace);
            };
        }
        // A game an earlier test left running leaves its lobby, as the game's own exit does.
        if (ZS_ServerManagment.Instance != null) ZS_ServerManagment.Instance.ClientDisconnect();
        EngineLoop.Reset();
        // The same draws in every run, so a test's outcome doesn't hang on chance.
        UnityEngine.Random.InitState(1);
        // Errors an earlier test logged wait in the boot's error reporting until a global initialiser posts them.
        ((List<string>)typeof(ZS_GlobalInitialiser).GetField("sPost", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
        // The global lists hold assets that the reset destroyed: the next use gathers them anew.
        typeof(SimpleSingleton<ZS_GlobalList>).GetProperty("Instance").SetValue(null, null);
        // The leaderboards are keyed by those level assets: the boot makes them anew.
        typeof(SimpleSingleton<LeaderboardManager>).GetProperty("Instance").SetValue(null, null);
        // So do the player's skills and their file, made again at the next boot for its data folder, as in a new process.
        const System.Reflection.BindingFlags kStatic = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
        typeof(ZS_SkillManager).GetField("sManager", kStatic).SetValue(null, null);
        typeof(ZS_SkillManager).GetField("sSkillContainer", kStatic).SetValue(null, null);
        typeof(ZS_SkillManager).GetField("sPlayerInitialised", kStatic).SetValue(null, false);
        typeof(ZS_SkillContainer).GetField("sSavePathFullNew", kStatic).SetValue(null, null);
        typeof(ZS_SkillContainer).GetField("sSavePathFullOld", kStatic).SetValue(null, null);
        Application.SetDataFolder(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        Errors.Clear();
    }

    /// <summary>Reset, then the boot scene, then the given number of frames.</summary>
    public static void Boot(int frames = 1)
    {
        Reset();
        BootScene.Create();
        EngineLoop.RunFrames(frames);
    }

    /// <summary>
    /// What the program does to start playing: boot to the main menu, press Solo, Ready and Start in the host room,
    /// then frames until the level runs with the local player spawned. Returns the local player.
    /// inMenu runs in the main menu before Solo is pressed.
    /// </summary>
    public static ZS_PlayerControl StartSession(System.Action inMenu = null)
    {
        Boot();
        RunUntil(() => UnityEngine.Object.FindObjectOfType<ZS_MenuManager>() != null && ZS_GameManagerClient.Instance != null, "the main menu with its background level");
        inMenu?.Invoke();
        Click("MainMenuGroup/Solo");
        // The host room shows the chosen level behind it: the start waits until it is loaded.
        EngineLoop.RunFrames(2);
        RunUntil(() => !ZS_CCTVPending.Instance.IsPending && ZS_ServerManagment.Instance.CurrentLevel.IsLoaded() && ZS_GameManagerClient.Instance != null, "the host room's level");
        // The ready button readies the player; once everyone is ready (alone, offline, at once) it starts the game.
        Click(kReadyButton);
        RunUntil(() => ZS_ServerManagment.Instance.AllPlayersReady(), "every player ready");
        EngineLoop.Step();
        Click(kReadyButton);
        RunUntil(() => ZS_GameManagerClient.Instance.CurrentPlayer?.connectedPlayer.player.control != null, "the local player spawned");
        // The spawned player starts in the next frame.
        EngineLoop.Step();
        return ZS_GameManagerClient.Instance.CurrentPlayer.connectedPlayer.player.control;
    }

    /// <summary>The host room's ready (then start) button, under the main menu.</summary>
    public const string kReadyButton = "HostRoomGroup/HostRoom/Menu/Ready";

    /// <summary>The main menu's object at the path (under its menu manager); fails when the menu doesn't hold it.</summary>
    public static GameObject MenuObject(string path)
    {
        Transform found = UnityEngine.Object.FindObjectOfType<ZS_MenuManager>().transform.Find(path);
        if (found == null) throw new System.Exception("The main menu holds no " + path);
        return found.gameObject;
    }

    /// <summary>A left click on the object through the event system, as the pointer gives it to whatever handles clicks there.</summary>
    public static void Click(GameObject target, int clickCount = 1)
    {
        var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, clickCount = clickCount };
        if (!ExecuteEvents.Execute(target, click, ExecuteEvents.pointerClickHandler))
            throw new System.Exception(target.name + " takes no click (inactive, or nothing there handles one)");
    }

    /// <summary>A click on the main menu's object at the path.</summary>
    public static void Click(string menuPath)
    {
        Click(MenuObject(menuPath));
    }

    /// <summary>A key pressed for a frame and released in the next.</summary>
    public static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineLoop.Step();
        Input.SetKey(key, false);
        EngineLoop.Step();
    }

    /// <summary>The key that the options bind to the control, pressed.</summary>
    public static void Press(ControlsSettings.ControlType control) => Press((KeyCode)GlobalOptionsManager.CurrentOptions.controlsSettings[control].primary.key);

    /// <summary>Frames until the condition holds; fails after ten seconds of game time.</summary>
    public static void RunUntil(System.Func<bool> condition, string what)
    {
        for (int i = 0; i < 600 && !condition(); i++) EngineLoop.Step();
        if (!condition()) throw new System.Exception("Not reached: " + what + (Errors.Count > 0 ? "\n" + Errors[0] : ""));
    }
}
