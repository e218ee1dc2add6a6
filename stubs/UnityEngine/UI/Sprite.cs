// Stand-in for the engine's UnityEngine.Sprite: a named asset with its rectangle and pivot; no texture is loaded.
namespace UnityEngine
{
    public sealed partial class Sprite : Object
    {
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }
        public float pixelsPerUnit { get; internal set; } = 100f;
        public Vector4 border { get; internal set; }

        /// <summary>A sprite over the given rectangle of the texture; pivot is relative to the rectangle (0.5, 0.5 is its centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
        }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
