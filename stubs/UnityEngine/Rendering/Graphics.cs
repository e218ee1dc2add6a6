// Stand-in for the engine's immediate drawing (GL), screenshots (ScreenCapture) and frame timing (FrameTimingManager): calls are taken and nothing is drawn or timed on a graphics device; a screenshot is the undrawn (black) screen written as a PNG file.
using System.IO;
using System.IO.Compression;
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
        // Nothing is drawn, so the picture is the black screen: a PNG of Screen.width by Screen.height RGB pixels.
        public static void CaptureScreenshot(string filename)
        {
            int width = Screen.width, height = Screen.height;
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++) zlib.Write(row, 0, row.Length);
            }
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 2;
            using (var file = File.Create(filename))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                WriteChunk(file, "IHDR", header);
                WriteChunk(file, "IDAT", pixels.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var chunk = new byte[12 + data.Length];
            WriteBigEndian(chunk, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            WriteBigEndian(chunk, 8 + data.Length, ~crc);
            stream.Write(chunk, 0, chunk.Length);
        }

        static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            for (int i = 0; i < 4; i++) buffer[offset + i] = (byte)(value >> (24 - 8 * i));
        }

        public static Texture2D CaptureScreenshotAsTexture() { return new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false); }
    }

    public static class FrameTimingManager
    {
        // Timer ticks per second; with no graphics device there is no timer.
        public static ulong GetCpuTimerFrequency() { return 0; }
        public static ulong GetGpuTimerFrequency() { return 0; }
    }
}
