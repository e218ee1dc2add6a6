// Stand-in for the engine's UnityEngine.Application: the host sets the data folder; logs, version and quitting.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Platform, language, version and the editor and batch flags are fixed values here rather than
    /// read from the running system as in Unity.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum StackTraceLogType { None = 0, ScriptOnly = 1, Full = 2 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string s_PersistentDataPath;

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        /// <summary>Whether log messages are written to the console (the host turns it on; tests may leave it off).</summary>
        public static bool writeLogToConsole = true;

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isBatchMode { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isConsolePlatform { get { return false; } }
        public static bool runInBackground { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string version { get; set; } = "1.0";
        public static string unityVersion { get { return "2019.4.0f1"; } }
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "";
        public static string identifier { get { return companyName + "." + productName; } }
        public static bool isQuitting { get; internal set; }

        /// <summary>The data folder; the host sets it. Until then, "data" under the working folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null) SetDataFolder(Path.Combine(Directory.GetCurrentDirectory(), "data"));
                return s_PersistentDataPath;
            }
        }

        public static void SetDataFolder(string path)
        {
            s_PersistentDataPath = Path.GetFullPath(path).Replace('\\', '/');
            Directory.CreateDirectory(s_PersistentDataPath);
            PlayerPrefs.Reload();
        }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\').Replace('\\', '/'); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string temporaryCachePath { get { return Path.Combine(Path.GetTempPath(), "game-cache").Replace('\\', '/'); } }

        /// <summary>
        /// The setting is ignored, and the getter below always answers ScriptOnly.
        /// </summary>
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }
        public static StackTraceLogType GetStackTraceLogType(LogType logType) { return StackTraceLogType.ScriptOnly; }

        /// <summary>
        /// Only logs the address; Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit() { Quit(0); }

        /// <summary>
        /// exitCode is ignored here, while Unity passes it to the process when it exits.
        /// </summary>
        public static void Quit(int exitCode)
        {
            isQuitting = true;
            EngineLoop.Quit();
        }

        internal static void RaiseQuitting()
        {
            quitting?.Invoke();
            PlayerPrefs.Save();
        }

        internal static void RaiseFocus(bool focus) { focusChanged?.Invoke(focus); }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (writeLogToConsole)
            {
                string prefix = type == LogType.Log ? "" : "[" + type + "] ";
                Console.WriteLine(prefix + condition + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
            }
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }
}
