/*
 * Broadcasts whether free camera mode is on, using a pooled helper that is filled, dispatched and
 * released inside Call.
 */
using ZS;

public class ZS_IOnEnableFreeCamHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnEnableFreeCam>
{
    bool freeCam;

    public static void Call(bool freeCam)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnEnableFreeCamHelper>();
        instance.Update(freeCam);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update(bool freeCam)
    {
        this.freeCam = freeCam;
    }

    public override void Call(ZS_IOnEnableFreeCam callback)
    {
        callback.OnEnableFreeCam(freeCam);
    }
}
