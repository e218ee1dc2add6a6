/*
 * Sets one uniform local scale on each collider, on this object or its children, whose GameObject
 * is on layer 15. UpdateScale gathers the colliders again on every call.
 */
using UnityEngine;

public class ZS_ChangeColliderScale : ZS_MonoBehaviour
{
    [SerializeField]
    private float scale = 1f;

    private const int layer = 15;


    protected void Start()
    {
    }

    private void        UpdateScale()
    {
        // not cached as this is a dev environment script
        Collider[] colliders = GetComponentsInChildren<Collider>();

        foreach (Collider collider in colliders)
        {
            if (collider.gameObject.layer == layer)
            {
                // A scale of 2 gives (2, 2, 2), which resizes everything else on that collider's
                // GameObject too.
                collider.transform.localScale = new Vector3(scale, scale, scale);
            }
        }
    }
}
