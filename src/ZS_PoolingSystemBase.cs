/*
 * Abstract contract for pooling systems. The static commonParent field is shared by every
 * subclass.
 */
using UnityEngine;

public abstract class ZS_PoolingSystemBase : ZS_IPoolingSystem
{
    protected static GameObject commonParent;

    public abstract void Kill(GameObject instance);
    public abstract void RemoveSelf(ZS_PoolObject instance);

    public abstract int ToInstantiateCount { get; protected set; }

    public abstract void Instantiate(int count);
}
