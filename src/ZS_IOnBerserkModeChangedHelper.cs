/*
 * Tells listeners that a player's berserk mode turned on or off. Call takes a pooled helper, fills
 * it, hands it to the callback system and then releases it.
 */
using ZS;

public class ZS_IOnBerserkModeChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBerserkModeChanged>
{
    ZS_PlayerControl player;
    bool isEnabled;

    public static void Call(ZS_PlayerControl player, bool isEnabled)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBerserkModeChangedHelper>();
        instance.Update(player, isEnabled);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update(ZS_PlayerControl player, bool isEnabled)
    {
        this.player = player;
        this.isEnabled = isEnabled;
    }

    /// <summary>
    /// Invoked once per registered listener during CallCallback.
    /// </summary>
    public override void Call(ZS_IOnBerserkModeChanged callback)
    {
        callback.OnBerserkModeChanged(player, isEnabled);
    }
}
