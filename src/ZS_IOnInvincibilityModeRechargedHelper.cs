/*
 * Tells listeners that a player's invincibility mode has recharged. Call takes a pooled helper,
 * stores the player, dispatches it to the callback system and then releases it.
 */
using ZS;

public class ZS_IOnInvincibilityModeRechargedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnInvincibilityModeRecharged>
{
    ZS_PlayerControl player;
        
    public static void Call(ZS_PlayerControl player)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnInvincibilityModeRechargedHelper>();
        instance.Update(player);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update(ZS_PlayerControl player)
    {
        this.player = player;
    }

    public override void Call(ZS_IOnInvincibilityModeRecharged callback)
    {
        callback.OnInvincibilityModeRecharged(player);
    }
}
