// Stand-in for the engine's UnityEngine.Collider and its kinds: shapes kept as values, world bounds worked out from the shape and the transform; nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        internal static readonly List<Collider> s_All = new List<Collider>();

        bool m_Enabled = true;

        public Collider() { s_All.Add(this); }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; if (!value) PhysicsTriggers.Forget(this); } }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public Bounds bounds { get { return BoundsAt(transform.localToWorldMatrix); } }

        internal bool IsLive { get { return !m_Destroyed && m_Enabled && gameObject.activeInHierarchy; } }

        // The shape's box in the collider's own space, before its transform.
        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

        internal Bounds BoundsAt(Matrix4x4 localToWorld) { return PhysicsMath.TransformBounds(LocalBounds, localToWorld); }

        internal Bounds BoundsAt(Vector3 position, Quaternion rotation)
        {
            return BoundsAt(Matrix4x4.TRS(position, rotation, transform.lossyScale));
        }

        /// <summary>
        /// Gives the nearest point on the world axis-aligned bounds box, not on the shape itself as
        /// Unity does, so a sphere's box corners count as its surface.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) { return PhysicsMath.ClosestPoint(bounds, position); }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return PhysicsMath.ClosestPoint(bounds, position); }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            // Tests the world axis-aligned bounds box rather than the collider's shape as Unity
            // does, so a ray passing near a sphere's box corner still reports a hit.
            if (!IsLive || PhysicsMath.Contains(bounds, ray.origin) || !PhysicsMath.RayBox(bounds, ray.origin, ray.direction, out float distance, out Vector3 normal) || distance > maxDistance)
                return false;
            hitInfo = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
            return true;
        }

        internal override void DestroyNow()
        {
            s_All.Remove(this);
            PhysicsTriggers.Forget(this);
            base.DestroyNow();
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * (radius * 2f)); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // 0 = X, 1 = Y, 2 = Z.
        public int direction { get; set; } = 1;
        internal override Bounds LocalBounds { get { return PhysicsMath.CapsuleBounds(center, radius, height, direction); } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        internal override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; } }
    }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * (radius * 2f)); } }

        // The wheel rests at its centre, turned by its steer angle.
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.TransformPoint(center);
            quat = transform.rotation * Quaternion.AngleAxis(steerAngle, Vector3.up);
        }
    }

    // Move shifts the transform; it is grounded when a downward move meets a collider's bounds below it.
    public class CharacterController : Collider
    {
        const float kSkinWidth = 0.08f;

        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool isGrounded { get; private set; }
        internal override Bounds LocalBounds { get { return PhysicsMath.CapsuleBounds(center, radius, height, 1); } }

        /// <summary>
        /// Unlike Unity, where Move sweeps the capsule, slides along colliders and returns
        /// CollisionFlags, this only shifts the transform, trimming a downward move to the first
        /// collider the foot ray meets.
        /// </summary>
        public void Move(Vector3 motion)
        {
            isGrounded = false;
            if (motion.y <= 0f)
            {
                Bounds b = bounds;
                Vector3 foot = new Vector3(b.center.x, b.min.y + kSkinWidth, b.center.z);
                if (Physics.RaycastFirst(foot, Vector3.down, kSkinWidth * 2f - motion.y, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore, this, out RaycastHit hit))
                {
                    motion.y = Math.Min(0f, kSkinWidth - hit.distance);
                    isGrounded = true;
                }
            }
            transform.position += motion;
        }
    }
}
