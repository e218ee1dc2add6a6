// Stand-in for the engine's UnityEngine.Light and Projector: their settings kept; nothing is lit or projected.
namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
        public float orthographicSize { get; set; } = 10f;
        public float aspectRatio { get; set; } = 1f;
    }
}
