// Stand-in for the engine's immediate drawing (GL), screenshots (ScreenCapture) and frame timing (FrameTimingManager): calls are taken and nothing is drawn or timed on a graphics device.
namespace UnityEngine
{
    public static class GL
    {
        public const int LINES = 1;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    public static class ScreenCapture
    {
        // No frame is drawn, so there is no picture to write.
        public static void CaptureScreenshot(string filename) { }

        public static Texture2D CaptureScreenshotAsTexture() { return new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false); }
    }

    public static class FrameTimingManager
    {
        // Timer ticks per second; with no graphics device there is no timer.
        public static ulong GetCpuTimerFrequency() { return 0; }
        public static ulong GetGpuTimerFrequency() { return 0; }
    }
}
