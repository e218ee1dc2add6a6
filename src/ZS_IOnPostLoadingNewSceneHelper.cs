/*
 * Signals that loading a new scene has finished. The helper carries no data, so only the pooled
 * get, dispatch and release are left.
 */
using ZS;

public class ZS_IOnPostLoadingNewSceneHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPostLoadingNewScene>
{
    public static void Call()
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnPostLoadingNewSceneHelper>();
        instance.Update();

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update()
    {
    }

    public override void Call(ZS_IOnPostLoadingNewScene callback)
    {
        callback.OnPostLoadingNewScene();
    }
}
