using UnityEngine;

/// <summary>
/// Broadcasts a change in one named statistic for a given player, with its integer values before
/// and after. The static Call fills a pooled helper, dispatches it through
/// GlobalCallbackSystem.CallCallback, then releases it.
/// </summary>
public class ZS_IOnStatisticChangedForPlayerHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnStatisticChangedForPlayer> {

    private PlayerIdentity player;
    private string statName;
    private int before;
    private int after;
    public static void Call (PlayerIdentity player, string statName, int before, int after) {
        ZS_IOnStatisticChangedForPlayerHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnStatisticChangedForPlayerHelper> ();
        helper.Update (player, statName, before, after);
        GlobalCallbackSystem.CallCallback (helper);
        helper.Release ();
    }
    public void Update (PlayerIdentity player, string statName, int before, int after) {
        this.player = player;
        this.statName = statName;
        this.before = before;
        this.after = after;
    }
    /// <summary>
    /// Forwards player, statistic name, old value and new value in that order.
    /// </summary>
    public override void Call (ZS_IOnStatisticChangedForPlayer callback) {
        callback.OnStatisticChangedForPlayer (player, statName, before, after);
    }
}
