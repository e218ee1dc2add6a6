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
        EngineLoop.Reset();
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
}
