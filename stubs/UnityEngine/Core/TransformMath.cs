// Stand-in for the engine's math members that only the Transform stand-in calls.
namespace UnityEngine
{
    public partial struct Quaternion
    {
        public static Quaternion Inverse(Quaternion rotation)
        {
            float n = Dot(rotation, rotation);
            return n == 0f ? identity : new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
        }
    }

    public partial struct Vector3
    {
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    }
}
