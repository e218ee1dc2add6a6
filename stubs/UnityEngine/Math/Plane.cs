// Stand-in for the engine's UnityEngine.Plane (math only).
using System;
using System.Globalization;

namespace UnityEngine
{
    // Points p on the plane satisfy Dot(normal, p) + distance == 0.
    [Serializable]
    public partial struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        // Returns false when the ray is parallel to the plane or the hit is behind the origin; enter
        // is then 0 for a parallel ray and the negative distance for a hit behind.
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, normal);
            float ndot = -Vector3.Dot(ray.origin, normal) - distance;
            if (Math.Abs(vdot) < Vector3.kEpsilon)
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(normal:{0}, distance:{1:F2})", normal, distance);
        }
    }
}
