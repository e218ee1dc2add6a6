// Stand-in for the engine's UnityEngine.ColorUtility: colours written as hexadecimal strings.
namespace UnityEngine
{
    public static class ColorUtility
    {
        /// <summary>"RRGGBB" in upper-case hexadecimal, e.g. red gives "FF0000".</summary>
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
        }
    }
}
