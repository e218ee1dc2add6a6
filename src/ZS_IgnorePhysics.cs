/*
 * In Awake, stops physics collisions between two colliders, using this object's collider when the
 * first one is unset.
 */
using UnityEngine;

public class ZS_IgnorePhysics : MonoBehaviour
{
    [SerializeField]
    Collider body1;

    [SerializeField]
    Collider body2;

    protected new void Awake()
    {
        if (body1 == null)
        {
            body1 = GetComponent<Collider>();
        }
        Physics.IgnoreCollision(body1, body2);
    }
}
