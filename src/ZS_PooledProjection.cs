/*
 * Pooled object that exposes the Projector found among its children, looked up through a
 * CachedComponent.
 */
using UnityEngine;

public class ZS_PooledProjection : ZS_PoolObject
{
    [SerializeField]
    [HideInInspector]
    private CachedComponent<Projector> projector;

    public Projector ProjectorObject
    {
        get { return projector.GetComponent; }
    }

    public ZS_PooledProjection()
    {
        projector = new CachedComponent<Projector>(this, ESourceOfCachedComponent.OnChildren, true, true);
    }
}
