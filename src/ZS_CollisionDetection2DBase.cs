/*
 * Base for the 2D helpers: TestColliders is true when every Collider2D on this GameObject has
 * isTrigger equal to the flag, or when there are none.
 */
using UnityEngine;

public class ZS_CollisionDetection2DBase : MonoBehaviour
{
    protected bool TestColliders(bool trigger)
    {
        Collider2D[] ourColliders = GetComponents<Collider2D>();

        foreach (var col in ourColliders)
        {
            if (col.isTrigger != trigger)
                return false;
        }
        return true;
    }
}
