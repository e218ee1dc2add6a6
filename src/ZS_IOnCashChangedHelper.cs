/*
 * Broadcasts one player's cash change. The static Call takes a helper from ObjectPoolingSystem,
 * stores the arguments, and passes it to GlobalCallbackSystem.CallCallback, which hands callbacks
 * to the instance Call. The helper is then released.
 */
using UnityEngine;

public class ZS_IOnCashChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnCashChanged> {

    private ZS_GameManagerClient.ConnectedPlayer player;
    private ZS_ResourceCash from;
    private ZS_ResourceCash to;
    public static void Call (ZS_GameManagerClient.ConnectedPlayer player, ZS_ResourceCash from, ZS_ResourceCash to) {
        ZS_IOnCashChangedHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnCashChangedHelper> ();
        helper.Update (player, from, to);
        GlobalCallbackSystem.CallCallback (helper);
        // Release comes after the dispatch, so every callback reads the values just set by Update.
        helper.Release ();
    }
    public void Update (ZS_GameManagerClient.ConnectedPlayer player, ZS_ResourceCash from, ZS_ResourceCash to) {
        this.player = player;
        this.from = from;
        this.to = to;
    }
    public override void Call (ZS_IOnCashChanged callback) {
        callback.OnCashChanged (player, from, to);
    }
}
