// Stand-in for the engine's 2D physics: Collider2D, Collision2D and Physics2D.IgnoreCollision; nothing is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public static class Physics2D
    {
        static readonly HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();

        /// <summary>
        /// Only records the pair; nothing here reads it, whereas Unity stops contacts between the
        /// two colliders.
        /// </summary>
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            int a = collider1.GetInstanceID(), b = collider2.GetInstanceID();
            var key = a < b ? (a, b) : (b, a);
            if (ignore) s_Ignored.Add(key);
            else s_Ignored.Remove(key);
        }
    }
}
