/*
 * Broadcasts a player's new death count. Call takes a pooled helper, stores the player and count,
 * dispatches it and then releases it.
 */
using ZS;

public class ZS_IOnDeathCountChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnDeathCountChanged>
{
    PlayerIdentity player;
    int deaths;
        
    public static void Call(PlayerIdentity player, int deaths)
    {
        var instance = ObjectPoolingSystem.GetInstance<ZS_IOnDeathCountChangedHelper>();
        instance.Update(player, deaths);

        GlobalCallbackSystem.CallCallback(instance);

        instance.Release();
    }

    public void Update(PlayerIdentity player, int deaths)
    {
        this.player = player;
        this.deaths = deaths;
    }

    /// <summary>
    /// Forwards the stored values unchanged to each listener.
    /// </summary>
    public override void Call(ZS_IOnDeathCountChanged callback)
    {
        callback.OnDeathCountChanged(player, deaths);
    }
}
