/*
 * Tells listeners that a player's berserk mode has recharged. Call takes a pooled helper, stores
 * the player, dispatches it to the callback system and then releases it.
 */
using ZS;

public class ZS_IOnBerserkModeRechargedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBerserkModeRecharged>
{
    ZS_PlayerControl player;
        
    public static void Call(ZS_PlayerControl player)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnBerserkModeRechargedHelper>();
        instance.Update(player);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update(ZS_PlayerControl player)
    {
        this.player = player;
    }

    public override void Call(ZS_IOnBerserkModeRecharged callback)
    {
        callback.OnBerserkModeRecharged(player);
    }
}
