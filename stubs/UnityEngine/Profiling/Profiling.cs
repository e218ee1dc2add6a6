// Stand-in for the engine's UnityEngine.Profiling, UnityEngine.Assertions and UnityEngine.TestTools: a profiler that is off, assertions that check and throw, and the test attribute.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        // No profiler is connected unless the game turns it on.
        public static bool enabled { get; set; }

        public static void EndThreadProfiling() { }
    }

    public class CustomSampler
    {
        CustomSampler(string name) { this.name = name; }

        public string name { get; }

        public static CustomSampler Create(string name, bool collectGpuData = false) { return new CustomSampler(name); }
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) throw new AssertionException("Value was False", message);
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value == null || (value is Object o && o == null)) throw new AssertionException("Value was Null", message);
        }
    }
}

namespace UnityEngine.TestTools
{
    // Marks a test that runs as a coroutine over frames; it takes NUnit's other attributes alongside.
    [AttributeUsage(AttributeTargets.Method)]
    public class UnityTestAttribute : Attribute { }
}
