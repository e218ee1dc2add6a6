/*
 * Base class for the 3D helper components; it provides the TestColliders method their Awake
 * methods call.
 */
using UnityEngine;

public class ZS_CollisionDetection3DBase : MonoBehaviour
{
    protected void TestColliders(bool trigger)
    {
    }
}
