// Stand-in for the engine's UnityEngine.Font, FontStyle, TextAnchor and TextMesh: text settings kept as values; nothing is drawn.
namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
        LowerLeft = 6, LowerCenter = 7, LowerRight = 8
    }

    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    public sealed partial class Font : Object
    {
        public int fontSize { get; internal set; } = 14;
    }

    public sealed partial class TextMesh : Component
    {
        /// <summary>
        /// Setting text here builds no mesh, unlike Unity, whose TextMesh redraws the changed text.
        /// </summary>
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
