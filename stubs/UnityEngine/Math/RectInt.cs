// Stand-in for the engine's UnityEngine.RectInt (math only).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public partial struct RectInt
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public RectInt(int xMin, int yMin, int width, int height)
        {
            x = xMin;
            y = yMin;
            this.width = width;
            this.height = height;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0}, y:{1}, width:{2}, height:{3})", x, y, width, height);
        }
    }
}
