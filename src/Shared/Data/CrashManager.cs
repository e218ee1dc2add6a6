using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Writes a report of every exception logged to the crashes folder in the data folder, with the
/// metadata that the game keeps up to date (the level being played, whether it is loading...).
/// Reports stay on this machine.
/// </summary>
public static class CrashManager
{
    private const string kFolder = "crashes";

    private static readonly Dictionary<string, string> sMetaData = new Dictionary<string, string>();
    private static bool sInitialised;

    public static void Initialis()
    {
        if (sInitialised)
        {
            return;
        }
        sInitialised = true;
        Application.logMessageReceived += OnLogMessage;
    }

    /// <summary>
    /// Sets a line of metadata for the reports; an empty value removes it.
    /// </summary>
    public static void SetMetaData(string key, string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            sMetaData.Remove(key);
        }
        else
        {
            sMetaData[key] = value;
        }
    }

    private static void OnLogMessage(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Exception)
        {
            return;
        }

        StringBuilder report = new StringBuilder();
        report.AppendLine(condition);
        report.AppendLine(stackTrace);
        report.AppendLine();
        report.AppendLine("Version: " + Application.version);
        report.AppendLine("Time: " + DateTime.UtcNow.ToString("o"));
        foreach (KeyValuePair<string, string> pair in sMetaData)
        {
            report.AppendLine(pair.Key + ": " + pair.Value);
        }

        string folder = Path.Combine(Application.persistentDataPath, kFolder);
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
        File.WriteAllText(file, report.ToString());
    }
}
