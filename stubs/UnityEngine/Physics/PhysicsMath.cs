// Stand-in helper for the engine's physics queries: box, ray and overlap math on axis-aligned bounds.
using System;

namespace UnityEngine
{
    internal static class PhysicsMath
    {
        static float Comp(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }

        public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }

        public static Bounds FromMinMax(Vector3 min, Vector3 max) { return new Bounds((min + max) * 0.5f, max - min); }

        public static Bounds CapsuleBounds(Vector3 center, float radius, float height, int direction)
        {
            float half = Math.Max(height * 0.5f, radius);
            Vector3 extents = new Vector3(direction == 0 ? half : radius, direction == 1 ? half : radius, direction == 2 ? half : radius);
            return new Bounds(center, extents * 2f);
        }

        // The axis-aligned box around a local box carried through a transform matrix.
        public static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 center = m.MultiplyPoint3x4(local.center);
            Vector3 e = local.extents;
            Vector3 ax = Abs(m.MultiplyVector(new Vector3(e.x, 0f, 0f)));
            Vector3 ay = Abs(m.MultiplyVector(new Vector3(0f, e.y, 0f)));
            Vector3 az = Abs(m.MultiplyVector(new Vector3(0f, 0f, e.z)));
            return new Bounds(center, (ax + ay + az) * 2f);
        }

        public static Bounds Expand(Bounds b, Vector3 extents) { return new Bounds(b.center, (b.extents + extents) * 2f); }

        public static bool Contains(Bounds b, Vector3 p)
        {
            Vector3 min = b.min, max = b.max;
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }

        public static bool Overlaps(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        public static Vector3 ClosestPoint(Bounds b, Vector3 p) { return Min(Max(p, b.min), b.max); }

        // Slab test. A ray starting inside the box hits at distance 0 with the normal facing back along the ray.
        public static bool RayBox(Bounds b, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = -direction;
            // The engine's raycasts do not report a collider that the ray starts inside, but this
            // helper counts a start inside the box as a hit at distance 0.
            if (Contains(b, origin)) return true;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int hitAxis = -1;
            Vector3 min = b.min, max = b.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Comp(origin, axis), d = Comp(direction, axis), lo = Comp(min, axis), hi = Comp(max, axis);
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) { tmin = t1; hitAxis = axis; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmax < 0f || hitAxis < 0) return false;
            distance = tmin;
            float sign = -Math.Sign(Comp(direction, hitAxis));
            normal = new Vector3(hitAxis == 0 ? sign : 0f, hitAxis == 1 ? sign : 0f, hitAxis == 2 ? sign : 0f);
            return true;
        }

        // The shortest move of box a out of box b, as a direction and a distance.
        public static bool Penetration(Bounds a, Bounds b, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            if (!Overlaps(a, b)) return false;
            float best = float.PositiveInfinity;
            // Only the three world axes are tried, because both boxes are axis aligned. The
            // engine's physics measures the colliders' real shapes, so for a tilted or round
            // collider it can give another direction and depth.
            for (int axis = 0; axis < 3; axis++)
            {
                float push = Comp(b.max, axis) - Comp(a.min, axis);
                float pull = Comp(a.max, axis) - Comp(b.min, axis);
                float amount = Math.Min(push, pull), sign = push < pull ? 1f : -1f;
                if (amount < best)
                {
                    best = amount;
                    direction = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
                }
            }
            distance = best;
            return true;
        }
    }
}
