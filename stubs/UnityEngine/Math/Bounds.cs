// Stand-in for the engine's UnityEngine.Bounds (math only).
using System;
using System.Globalization;

namespace UnityEngine
{
    // An axis-aligned box kept as its centre and half-size.
    [Serializable]
    public partial struct Bounds
    {
        /// <summary>
        /// Only center and extents are stored; size, min and max derive from them.
        /// </summary>
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size
        {
            get { return extents * 2f; }
            set { extents = value * 0.5f; }
        }

        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", center, extents);
        }
    }
}
