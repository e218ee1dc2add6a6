using UnityEngine;

/// <summary>
/// Broadcasts a new zombie count. A pooled helper carries the count through
/// GlobalCallbackSystem.CallCallback and is released once the dispatch returns.
/// </summary>
public class ZS_IOnZombieCountChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnZombieCountChanged> {

    private int newCount;
    public static void Call (int newCount) {
        ZS_IOnZombieCountChangedHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnZombieCountChangedHelper> ();
        helper.Update (newCount);
        GlobalCallbackSystem.CallCallback (helper);
        helper.Release ();
    }
    public void Update (int newCount) {
        this.newCount = newCount;
    }
    /// <summary>
    /// Each callback receives only the new count; the old count is not carried.
    /// </summary>
    public override void Call (ZS_IOnZombieCountChanged callback) {
        callback.OnZombieCountChanged (newCount);
    }
}
