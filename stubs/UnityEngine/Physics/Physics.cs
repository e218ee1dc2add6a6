// Stand-in for the engine's UnityEngine.Physics queries: rays, boxes and spheres tested against the bounds of the enabled colliders; no simulation, no contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction query)
        {
            bool triggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Collider c in Collider.s_All.ToList())
                if (c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger))
                    yield return c;
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query, Vector3 halfExtents)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Candidates(layerMask, query))
            {
                Bounds b = PhysicsMath.Expand(c.bounds, halfExtents);
                // A ray that starts inside a collider does not hit it; a swept box reports the overlap at distance 0.
                if (halfExtents == Vector3.zero && PhysicsMath.Contains(b, origin)) continue;
                if (PhysicsMath.RayBox(b, origin, direction, out float distance, out Vector3 normal) && distance <= maxDistance)
                {
                    Vector3 point = distance == 0f ? Vector3.zero : origin + direction * distance - Vector3.Scale(normal, halfExtents);
                    hits.Add(new RaycastHit(c, point, normal, distance));
                }
            }
            // Hits come out sorted nearest first here, while Unity gives RaycastAll and the
            // NonAlloc casts in no set order, so code that works here may depend on an order Unity
            // does not keep.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        internal static bool RaycastFirst(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query, Collider except, out RaycastHit hit)
        {
            hit = Cast(origin, direction, maxDistance, layerMask, query, Vector3.zero).FirstOrDefault(h => h.collider != except);
            return hit.collider != null;
        }

        static int Fill<T>(List<T> found, T[] results)
        {
            int count = Math.Min(found.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = found[i];
            return count;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastFirst(origin, direction, maxDistance, layerMask, queryTriggerInteraction, null, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastFirst(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction, null, out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, Vector3.zero).ToArray();
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction, Vector3.zero), results);
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, Vector3.zero), results);
        }

        // The box is swept as its axis-aligned bounds in the given orientation.
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Bounds box = PhysicsMath.TransformBounds(new Bounds(Vector3.zero, halfExtents * 2f), Matrix4x4.TRS(center, orientation, Vector3.one));
            return Fill(Cast(center, direction, maxDistance, layerMask, queryTriggerInteraction, box.extents), results);
        }

        /// <summary>
        /// The rotated box is widened to its axis-aligned bounds, so it can report colliders that
        /// Unity's oriented box test would miss.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Bounds box = PhysicsMath.TransformBounds(new Bounds(Vector3.zero, halfExtents * 2f), Matrix4x4.TRS(center, orientation, Vector3.one));
            return Candidates(layerMask, queryTriggerInteraction).Where(c => PhysicsMath.Overlaps(box, c.bounds)).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var found = Candidates(layerMask, queryTriggerInteraction)
                .Where(c => (PhysicsMath.ClosestPoint(c.bounds, position) - position).sqrMagnitude <= radius * radius).ToList();
            return Fill(found, results);
        }

        // The capsule is tested as its axis-aligned bounds.
        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 r = Vector3.one * radius;
            Bounds box = PhysicsMath.FromMinMax(PhysicsMath.Min(point0, point1) - r, PhysicsMath.Max(point0, point1) + r);
            return Fill(Candidates(layerMask, queryTriggerInteraction).Where(c => PhysicsMath.Overlaps(box, c.bounds)).ToList(), results);
        }

        // The point of the collider, placed at the given pose, nearest to the given point; a point inside is returned as it is.
        public static Vector3 ClosestPoint(Vector3 point, Collider collider, Vector3 position, Quaternion rotation)
        {
            return PhysicsMath.ClosestPoint(collider.BoundsAt(position, rotation), point);
        }

        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            // Works on the two world bounds boxes, so the direction always lies along one world
            // axis, where Unity uses the colliders' real shapes.
            return PhysicsMath.Penetration(colliderA.BoundsAt(positionA, rotationA), colliderB.BoundsAt(positionB, rotationB), out direction, out distance);
        }

        /// <summary>
        /// Only records the pair for IsIgnored; no query in this stub reads it.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            int a = collider1.GetInstanceID(), b = collider2.GetInstanceID();
            var key = a < b ? (a, b) : (b, a);
            if (ignore) s_Ignored.Add(key);
            else s_Ignored.Remove(key);
        }

        internal static bool IsIgnored(Collider collider1, Collider collider2)
        {
            int a = collider1.GetInstanceID(), b = collider2.GetInstanceID();
            return s_Ignored.Contains(a < b ? (a, b) : (b, a));
        }

        // Bounds are read from the transforms at each query, so there is nothing to bring up to date.
        public static void SyncTransforms() { }
    }
}
