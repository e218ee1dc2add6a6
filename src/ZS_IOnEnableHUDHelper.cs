/*
 * Broadcasts whether the HUD should be shown, using a pooled helper that is filled, dispatched and
 * released inside Call.
 */
using ZS;

public class ZS_IOnEnableHUDHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnEnableHUD>
{
    bool enable;

    public static void Call(bool enable)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnEnableHUDHelper>();
        instance.Update(enable);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update(bool enable)
    {
        this.enable = enable;
    }

    public override void Call(ZS_IOnEnableHUD callback)
    {
        callback.OnEnableHUD(enable);
    }
}
