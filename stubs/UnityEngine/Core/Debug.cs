// Stand-in for the engine's UnityEngine.Debug: messages go to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// This is always true in this stub, while Unity gives false in a player built without the
        /// development option.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
        public static void LogAssertion(object message) { Write(LogType.Assert, message, null); }
        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message, context); }

        /// <summary>
        /// DrawLine, DrawRay and Break do nothing here. Unity draws the line or ray for the given
        /// duration, and Break pauses the Editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }

        static void Write(LogType type, object message, Object context)
        {
            Application.Log(message == null ? "Null" : message.ToString(), Environment.StackTrace, type);
        }
    }
}
