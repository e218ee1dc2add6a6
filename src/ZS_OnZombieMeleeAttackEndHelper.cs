/*
 * Pooled adapter that the melee attack passes to its start/end callback system so that each
 * registered listener's OnZombieMeleeAttackEnd is invoked.
 */
using UnityEngine;

public class ZS_OnZombieMeleeAttackEndHelper : PooledObject, ICallbackSystemStruct<ZS_IOnZombieMeleeAttackStartEnd>
{
	public void Update()
    {
	}

	void ICallbackSystemStruct<ZS_IOnZombieMeleeAttackStartEnd>.Call(ZS_IOnZombieMeleeAttackStartEnd callback)
    {
		callback.OnZombieMeleeAttackEnd();
	}
}
