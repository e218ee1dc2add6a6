/// <summary>
/// Pooled adapter that the callback system uses to invoke OnZombieMeleeAttackStart on each
/// registered listener.
/// </summary>
public class ZS_OnZombieMeleeAttackStartHelper : PooledObject, ICallbackSystemStruct<ZS_IOnZombieMeleeAttackStartEnd>
{
	public void Update()
    {
	}

	void ICallbackSystemStruct<ZS_IOnZombieMeleeAttackStartEnd>.Call(ZS_IOnZombieMeleeAttackStartEnd callback)
    {
		callback.OnZombieMeleeAttackStart();
	}
}
