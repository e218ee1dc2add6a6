// Stand-in for the engine's UnityEngine.Screen, Resolution, Cursor and SystemInfo: values of a plain 1080p desktop.
using System;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static readonly Resolution[] s_Resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static int sleepTimeout { get; set; }
        public static Resolution[] resolutions { get { return (Resolution[])s_Resolutions.Clone(); } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed); }

        /// <summary>
        /// preferredRefreshRate is ignored here, and currentResolution always reports 60 Hz; Unity
        /// tries to apply the refresh rate that was asked for.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
            fullScreen = fullscreenMode != FullScreenMode.Windowed;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        /// <summary>
        /// This is always Linux, whatever Environment.OSVersion says; Unity reports the family of
        /// the real system.
        /// </summary>
        public static OperatingSystemFamily operatingSystemFamily { get { return OperatingSystemFamily.Linux; } }
        public static string processorType { get { return "CPU"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int processorFrequency { get { return 0; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        /// <summary>
        /// On .NET Core string hashing is randomized per process, so this value changes from run to
        /// run; Unity's identifier stays the same on one device.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName.GetHashCode().ToString("x8"); } }
        public static bool supportsComputeShaders { get { return false; } }
    }
}
