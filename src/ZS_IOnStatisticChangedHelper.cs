using UnityEngine;

/// <summary>
/// Broadcasts a change in a named statistic that is not tied to a player, with its integer values
/// before and after. A pooled helper stores them during the GlobalCallbackSystem dispatch and is
/// then released.
/// </summary>
public class ZS_IOnStatisticChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnStatisticChanged> {

    private string statName;
    private int before;
    private int after;
    public static void Call (string statName, int before, int after) {
        ZS_IOnStatisticChangedHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnStatisticChangedHelper> ();
        helper.Update (statName, before, after);
        GlobalCallbackSystem.CallCallback (helper);
        helper.Release ();
    }
    public void Update (string statName, int before, int after) {
        this.statName = statName;
        this.before = before;
        this.after = after;
    }
    /// <summary>
    /// Gives the callback the stored name and both values.
    /// </summary>
    public override void Call (ZS_IOnStatisticChanged callback) {
        callback.OnStatisticChanged (statName, before, after);
    }
}
