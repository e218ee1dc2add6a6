/*
 * Broadcasts a player's new XP amount. Call takes a pooled helper, stores the player and amount,
 * dispatches it and then releases it.
 */
using ZS;

public class ZS_IOnXPChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnXPChanged>
{
    PlayerIdentity player;
    float newAmount;
        
    public static void Call(PlayerIdentity player, float newAmount)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnXPChangedHelper>();
        instance.Update(player, newAmount);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update(PlayerIdentity player, float newAmount)
    {
        this.player = player;
        this.newAmount = newAmount;
    }

    /// <summary>
    /// The amount is passed as the new total, exactly as given to Call.
    /// </summary>
    public override void Call(ZS_IOnXPChanged callback)
    {
        callback.OnXPChanged(player, newAmount);
    }
}
