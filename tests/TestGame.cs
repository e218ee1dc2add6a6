using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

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
    /// </summary>
    public static ZS_PlayerControl StartSession()
    {
        Boot();
        RunUntil(() => UnityEngine.Object.FindObjectOfType<ZS_MenuManager>() != null && ZS_GameManagerClient.Instance != null, "the main menu with its background level");
        UnityEngine.Object.FindObjectOfType<ZS_MenuManager>().SoloButtonPressed();
        // The host room shows the chosen level behind it: the start waits until it is loaded.
        EngineLoop.RunFrames(2);
        RunUntil(() => !ZS_CCTVPending.Instance.IsPending && ZS_ServerManagment.Instance.CurrentLevel.IsLoaded() && ZS_GameManagerClient.Instance != null, "the host room's level");
        var hostRoom = UnityEngine.Object.FindObjectOfType<ZS_MainMenu_HostRoom>();
        hostRoom.CallEvent(new ZS_HostRoomEvent_ReadyButtonPressed());
        RunUntil(() => ZS_ServerManagment.Instance.AllPlayersReady(), "every player ready");
        hostRoom.CallEvent(new ZS_HostRoomEvent_RequestStartGame());
        RunUntil(() => ZS_GameManagerClient.Instance.CurrentPlayer?.connectedPlayer.player.control != null, "the local player spawned");
        // The spawned player starts in the next frame.
        EngineLoop.Step();
        return ZS_GameManagerClient.Instance.CurrentPlayer.connectedPlayer.player.control;
    }

    /// <summary>Frames until the condition holds; fails after ten seconds of game time.</summary>
    public static void RunUntil(System.Func<bool> condition, string what)
    {
        for (int i = 0; i < 600 && !condition(); i++) EngineLoop.Step();
        if (!condition()) throw new System.Exception("Not reached: " + what + (Errors.Count > 0 ? "\n" + Errors[0] : ""));
    }
}
