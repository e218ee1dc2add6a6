/// <summary>
/// Pooled adapter that the callback system uses to invoke OnZombieMeleeAttackStartCalled on each
/// registered start/end-called listener.
/// </summary>
public class ZS_OnZombieMeleeAttackStartCalledHelper : PooledObject, ICallbackSystemStruct<ZS_IOnZombieMeleeAttackStartEndCalled>
{
	public void Update()
    {
	}

	void ICallbackSystemStruct<ZS_IOnZombieMeleeAttackStartEndCalled>.Call(ZS_IOnZombieMeleeAttackStartEndCalled callback)
    {
		callback.OnZombieMeleeAttackStartCalled();
	}
}
