// Stand-in for the engine's UnityEngine.Collision and ContactPoint: what a contact message hands over; the stand-in makes no contacts itself.
namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float separation { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        ContactPoint[] m_Contacts = new ContactPoint[0];

        public Collision() { }

        internal Collision(Collider collider, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            m_Contacts = contacts;
        }

        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public ContactPoint[] contacts { get { return (ContactPoint[])m_Contacts.Clone(); } }
        public int contactCount { get { return m_Contacts.Length; } }
        public ContactPoint GetContact(int index) { return m_Contacts[index]; }
    }
}
