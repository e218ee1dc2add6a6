// Stand-in for the engine's UnityEngine.Sprite: a named asset with its rectangle and pivot; no texture is loaded.
namespace UnityEngine
{
    public sealed partial class Sprite : Object
    {
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }
        public float pixelsPerUnit { get; internal set; } = 100f;
        public Vector4 border { get; internal set; }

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
