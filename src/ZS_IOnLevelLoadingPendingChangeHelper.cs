/*
 * Broadcasts whether a level load is pending. Call takes a pooled helper, stores the flag,
 * dispatches it to the callback system and then releases it.
 */
using ZS;

public class ZS_IOnLevelLoadingPendingChangeHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnLevelLoadingPendingChange>
{
    bool isPending;
        
    public static void Call(bool isPending)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnLevelLoadingPendingChangeHelper>();
        instance.Update(isPending);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update(bool isPending)
    {
        this.isPending = isPending;
    }

    public override void Call(ZS_IOnLevelLoadingPendingChange callback)
    {
        callback.OnLevelLoadingPendingChange(isPending);
    }
}
