// Stand-in for the engine's UnityEngine.Vector2Int (math only).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public partial struct Vector2Int : IEquatable<Vector2Int>
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

        public static Vector2Int operator -(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x - b.x, a.y - b.y); }

        public static bool operator ==(Vector2Int lhs, Vector2Int rhs) { return lhs.x == rhs.x && lhs.y == rhs.y; }
        public static bool operator !=(Vector2Int lhs, Vector2Int rhs) { return !(lhs == rhs); }

        public static implicit operator Vector2(Vector2Int v) { return new Vector2(v.x, v.y); }

        public bool Equals(Vector2Int other) { return x == other.x && y == other.y; }
        public override bool Equals(object other) { return other is Vector2Int v && Equals(v); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", x, y);
        }
    }
}
