// Stand-in for the engine's trigger events: after each fixed step, a trigger collider whose bounds meet another live collider's (one of them on a Rigidbody, not both on the same one) sends OnTriggerEnter when the touch begins and OnTriggerExit when it ends, to both objects; a collider disabled or deactivated drops its touches with no exit, and touches anew once live again.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class PhysicsTriggers
    {
        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        internal static void Step()
        {
            var now = new HashSet<(Collider, Collider)>();
            List<Collider> live = Collider.s_All.Where(c => c.IsLive).ToList();
            foreach (Collider trigger in live.Where(c => c.isTrigger))
            {
                Rigidbody body = trigger.attachedRigidbody;
                foreach (Collider other in live)
                {
                    if (other == trigger || (other.isTrigger && other.GetInstanceID() < trigger.GetInstanceID())) continue;
                    Rigidbody otherBody = other.attachedRigidbody;
                    if ((body == null && otherBody == null) || body == otherBody || Physics.IsIgnored(trigger, other)) continue;
                    if (PhysicsMath.Overlaps(trigger.bounds, other.bounds)) now.Add((trigger, other));
                }
            }
            foreach (var pair in now.Where(p => !s_Touching.Contains(p)).ToList()) Send(pair, "OnTriggerEnter");
            foreach (var pair in s_Touching.Where(p => !now.Contains(p)).ToList()) Send(pair, "OnTriggerExit");
            s_Touching = now;
        }

        internal static void Forget(Collider collider)
        {
            s_Touching.RemoveWhere(p => p.Item1 == collider || p.Item2 == collider);
        }

        static void Send((Collider a, Collider b) pair, string message)
        {
            Deliver(pair.a, pair.b, message);
            Deliver(pair.b, pair.a, message);
        }

        static void Deliver(Collider self, Collider other, string message)
        {
            if (self == null || other == null || !self.IsLive) return;
            foreach (MonoBehaviour mb in self.GetComponents<MonoBehaviour>()) MessageDispatch.Call(mb, message, other);
        }
    }
}
