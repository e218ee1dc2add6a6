/*
 * Shows a low-health warning line while the local player's health is at or below healthThreshold.
 * Health changes of other players are ignored.
 */
using UnityEngine;

public class ZS_UITaskListManager_LowHealth : ZS_UITaskListManagerInterface, ZS_IOnPlayerChangeHealth
{
    [UnityEngine.SerializeField]
    private LocalisedString localisedString;
    [SerializeField]
    private float healthThreshold;

    private ZS_IUITaskListCallback callback;

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerChangeHealth>(this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerChangeHealth>(this);
    }

    void ZS_IOnPlayerChangeHealth.OnPlayerChangeHealth(ZS_PlayerControl playerControl, float healthFrom, float healthTo)
    {
        var player = SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer;
        if(player == null)
        {
            return;
        }
        // Compares against this client's own player control, so health changes of other players
        // are skipped.
        if(player.connectedPlayer.player.control != playerControl)
        {
            return;
        }

        // Exactly at the threshold, a missing line is added but an existing line is dismissed by
        // the check below. With a threshold of 25, a drop to 20 adds the line and a rise to 25
        // removes it.
        if(healthTo <= this.healthThreshold && this.callback == null)
        {
            this.callback = this.Manager.Add(priority: -100);
            this.callback.SetText(this.localisedString);
            return;
        }
        if(this.callback != null && healthTo >= this.healthThreshold)
        {
            callback.Dismiss();
            callback = null;
        }
    }
}
