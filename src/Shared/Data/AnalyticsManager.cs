using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Records game events (a wave starting, a game started...) with their data, one line each, in
/// analytics.log in the data folder. Nothing is sent anywhere.
/// </summary>
public static class AnalyticsManager
{
    private const string kFileName = "analytics.log";

    public static void SendEvent(string eventName, Dictionary<string, object> data)
    {
        string values = string.Join(", ", data.Select(pair => pair.Key + "=" + pair.Value));
        string line = DateTime.UtcNow.ToString("o") + " " + eventName + " {" + values + "}" + Environment.NewLine;
        File.AppendAllText(Path.Combine(Application.persistentDataPath, kFileName), line);
    }
}
