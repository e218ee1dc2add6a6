/*
 * Signals that loading a new scene is about to begin. The helper carries no data, so only the
 * pooled get, dispatch and release are left.
 */
using ZS;

public class ZS_IOnPreLoadingNewSceneHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPreLoadingNewScene>
{
    public static void Call()
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnPreLoadingNewSceneHelper>();
        instance.Update();

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update()
    {
    }

    public override void Call(ZS_IOnPreLoadingNewScene callback)
    {
        callback.OnPreLoadingNewScene();
    }
}
