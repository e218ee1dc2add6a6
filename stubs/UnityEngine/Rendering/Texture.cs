// Stand-in for the engine's UnityEngine.Texture, Texture2D and RenderTexture: sizes and formats kept; no pixels are held or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        // Nothing is allocated on a graphics device.
        public bool Create() { return true; }

        // Temporary textures are handed out from a pool of released ones of the same size.
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            RenderTexture rt = s_Pool.Find(t => t != null && t.width == width && t.height == height && t.depth == depthBuffer);
            if (rt == null) return new RenderTexture(width, height, depthBuffer);
            s_Pool.Remove(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_Pool.Contains(temp)) s_Pool.Add(temp);
        }
    }
}
