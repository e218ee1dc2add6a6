/*
 * Signals that the game is about to start. The helper carries no data, so Update is empty and only
 * the pooled dispatch remains.
 */
using ZS;

public class ZS_IOnGameGoingToStartHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnGameGoingToStart>
{
    public static void Call()
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnGameGoingToStartHelper>();
        instance.Update();

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update()
    {
    }

    public override void Call(ZS_IOnGameGoingToStart callback)
    {
        callback.OnGameGoingToStart();
    }
}
