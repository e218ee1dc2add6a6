using UnityEngine;

/// <summary>
/// Broadcasts a player's score change from one value to another. A pooled helper stores the
/// arguments and is dispatched by GlobalCallbackSystem.CallCallback. It is released after every
/// callback has run.
/// </summary>
public class ZS_IOnScoreChangedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnScoreChanged> {

    private ZS_GameManagerClient.ConnectedPlayer player;
    private ZS_Score from;
    private ZS_Score to;
    public static void Call (ZS_GameManagerClient.ConnectedPlayer player, ZS_Score from, ZS_Score to) {
        ZS_IOnScoreChangedHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnScoreChangedHelper> ();
        helper.Update (player, from, to);
        GlobalCallbackSystem.CallCallback (helper);
        helper.Release ();
    }
    public void Update (ZS_GameManagerClient.ConnectedPlayer player, ZS_Score from, ZS_Score to) {
        this.player = player;
        this.from = from;
        this.to = to;
    }
    /// <summary>
    /// Passes the stored player, old score and new score to the callback.
    /// </summary>
    public override void Call (ZS_IOnScoreChanged callback) {
        callback.OnScoreChanged (player, from, to);
    }
}
