/*
 * Tells listeners that an effects manager is being disabled. Call takes a pooled helper, stores
 * the manager, dispatches it to the callback system and then releases it.
 */
using ZS;

public class ZS_IOnEffectManagerDisableHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnEffectManagerDisable>
{
    ZS_EffectsManager manager;
        
    public static void Call(ZS_EffectsManager manager)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnEffectManagerDisableHelper>();
        instance.Update(manager);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update(ZS_EffectsManager manager)
    {
        this.manager = manager;
    }

    public override void Call(ZS_IOnEffectManagerDisable callback)
    {
        callback.OnEffectManagerDisable(manager);
    }
}
