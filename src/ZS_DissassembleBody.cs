/*
 * Breaks a body into loose physics pieces. Each ZS_DissassembleBodyElement found under this object
 * at Awake may spawn a detached part, and any spawned part that has a collider is set to ignore
 * collisions with every collider in bodyColliders. The explosion variant also pushes each spawned
 * part that has a Rigidbody away from a centre point, with the push scaled down linearly by
 * distance.
 */
using UnityEngine;

public class ZS_DissassembleBody : ZS_MonoBehaviour
{

    /// <summary>
    /// Colliders of the intact body that every spawned part is made to ignore.
    /// </summary>
    [SerializeField]
    private Collider[] bodyColliders;

    private ZS_DissassembleBodyElement[] elements;

    #region MonoBehaviour
    protected void Awake()
    {
        // Cached once, so elements added under this object later are not disassembled.
        elements = GetComponentsInChildren<ZS_DissassembleBodyElement>();
    }

    #endregion //MonoBehaviour

    #region ZS_DissassembleBody

    public void Dissassemble()
    {
        foreach (ZS_DissassembleBodyElement element in elements)
        {
            Collider collider = element.Dissassemble();
            // Null means the element's chance roll spawned nothing, or the part has no collider,
            // so there is nothing to exclude.
            if (collider != null)
            {
                foreach (Collider mainCollider in bodyColliders)
                {
                    Physics.IgnoreCollision(mainCollider, collider);
                }
            }
        }
    }

    public void DissassembleFromExplosion(ZS_Vector3 centre, float power, float radius)
    {
        foreach (ZS_DissassembleBodyElement element in elements)
        {
            Collider collider = element.Dissassemble();
            if (collider != null)
            {
                Rigidbody rigidbody = collider.GetComponent<Rigidbody>();
                if (rigidbody)
                {
                    ZS_Vector3 between = collider.transform.position - centre;
                    float betweenMagnitude = between.magnitude;
                    if (betweenMagnitude <= radius)
                    {
                        ZS_Vector3 directionNormalized = between.normalized;
                        // Example: radius 5, power 10 and a part 2 units from the centre give t =
                        // 1 - 2/5 = 0.6 and a force of 10 * 0.6 * 10 = 60 pointing outward. At
                        // exactly 5 units t is 0. Parts farther away get no push but still ignore
                        // the body colliders.
                        float t = 1 - betweenMagnitude / radius;
                        ZS_Vector3 force = directionNormalized * (power * t * 10);
                        rigidbody.AddForce(force);
                    }
                }
                foreach (Collider mainCollider in bodyColliders)
                {
                    Physics.IgnoreCollision(mainCollider, collider);
                }
            }
        }
    }
    #endregion //ZS_DissassembleBody
}
