// Stand-in for the engine's UnityEngine.Rect (math only).
using System;
using System.Globalization;

namespace UnityEngine
{
    // x and y are the minimum corner; width and height may be negative, as in the engine.
    [Serializable]
    public partial struct Rect : IEquatable<Rect>
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size)
        {
            x = position.x;
            y = position.y;
            width = size.x;
            height = size.y;
        }

        public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

        public Vector2 center
        {
            get { return new Vector2(x + width / 2f, y + height / 2f); }
            set
            {
                x = value.x - width / 2f;
                y = value.y - height / 2f;
            }
        }

        public Vector2 min
        {
            get { return new Vector2(xMin, yMin); }
            set { xMin = value.x; yMin = value.y; }
        }

        public float xMin
        {
            // With a negative width this returns x + width, unlike Unity, whose Rect.xMin always
            // returns x. For example, x = 10 and width = -4 give 6 here but 10 in Unity. yMin,
            // xMax and yMax differ in the same way.
            get { return Math.Min(x, x + width); }
            set
            {
                float oldXMax = xMax;
                x = value;
                width = oldXMax - x;
            }
        }

        public float yMin
        {
            get { return Math.Min(y, y + height); }
            set
            {
                float oldYMax = yMax;
                y = value;
                height = oldYMax - y;
            }
        }

        public float xMax
        {
            get { return Math.Max(x, x + width); }
            set { width = value - x; }
        }

        public float yMax
        {
            get { return Math.Max(y, y + height); }
            set { height = value - y; }
        }

        public static bool operator ==(Rect lhs, Rect rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y && lhs.width == rhs.width && lhs.height == rhs.height;
        }

        public static bool operator !=(Rect lhs, Rect rhs)
        {
            return !(lhs == rhs);
        }

        public bool Equals(Rect other) { return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height); }
        public override bool Equals(object other) { return other is Rect r && Equals(r); }
        public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
