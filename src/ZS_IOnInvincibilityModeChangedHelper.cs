/*
 * Tells listeners that a player's invincibility mode turned on or off. Call takes a pooled helper,
 * stores both values, dispatches it through the callback system and then releases it.
 */
using ZS;

public class ZS_IOnInvincibilityModeChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnInvincibilityModeChanged>
{
    ZS_PlayerControl player;
    bool isEnabled;
        
    public static void Call(ZS_PlayerControl player, bool isEnabled)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnInvincibilityModeChangedHelper>();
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
    /// Each registered listener receives the same player and flag.
    /// </summary>
    public override void Call(ZS_IOnInvincibilityModeChanged callback)
    {
        callback.OnInvincibilityModeChanged(player, isEnabled);
    }
}
