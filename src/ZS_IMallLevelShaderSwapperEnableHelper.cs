/*
 * Broadcasts a mall-level shader swap toggle to every registered listener. Call takes a pooled
 * helper, stores the flag and index, dispatches it, and releases the helper.
 */
using ZS;

public class ZS_IMallLevelShaderSwapperEnableHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IMallLevelShaderSwapperEnable>
{
    bool shouldEnable;
    int index;

    public static void Call(bool shouldEnable, int index)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IMallLevelShaderSwapperEnableHelper>();
        instance.Update(shouldEnable, index);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    /// <summary>
    /// Values stay on the pooled instance until the next Update overwrites them.
    /// </summary>
    public void Update(bool shouldEnable, int index)
    {
        this.shouldEnable = shouldEnable;
        this.index = index;
    }

    public override void Call(ZS_IMallLevelShaderSwapperEnable callback)
    {
        callback.MallLevelShaderSwapperEnable(shouldEnable, index);
    }
}
