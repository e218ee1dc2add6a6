/*
 * Shows the local player's name with an online status line: on initialisation the status is just
 * "ONLINE" or "OFFLINE", and after activation it becomes the player count formatted into
 * onlineText. OnActivate registers for the players-online callback and restarts a coroutine that
 * requests the count every delayTime seconds. Each callback updates the label only when the count
 * differs from the last one shown.
 */
using System.Collections;
using UnityEngine;

public class ZS_CurrentPlayerStatusUI: ZS_UIElement, PlatformIntegration.IPlatformIntegration_OnPlayersOnline
{
    [SerializeField]
    private ZS_TextObjectUI playerName;

    [SerializeField]
    private LocalisedString onlineText;

    [SerializeField]
    private DatabaseValueFloat delayTime;

    private WaitForSeconds delayBetweenAttempts;

    /// <summary>
    /// -1 is never a real count, so the first callback after activation always updates the label.
    /// </summary>
    private int lastPlayerCount = -1;

    protected override void OnInitialse()
    {
        base.OnInitialse();
        playerName.Start(this);
        playerName.UpdateText(PlatformIntegration.Instance.GetPlayerName(), PlatformIntegrationBase.Internet.IsConnectedToOnline ? "ONLINE" : "OFFLINE");
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        GlobalCallbackSystem.CallbackSystemHelperBase<PlatformIntegration.IPlatformIntegration_OnPlayersOnline>.Register(this);
        StopAllCoroutines();
        // The cached count is reset so the count arriving after reactivation is shown even if it
        // matches the old value.
        lastPlayerCount = -1;
        StartCoroutine(UpdatePlayerCount());
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        GlobalCallbackSystem.CallbackSystemHelperBase<PlatformIntegration.IPlatformIntegration_OnPlayersOnline>.Unregister(this);
    }

    IEnumerator UpdatePlayerCount()
    {
        // The wait object is built from delayTime each time the coroutine starts and reused for
        // every request. The first request is pushed back one frame.
        delayBetweenAttempts = new WaitForSeconds(delayTime.value);
        yield return null;
        while (true)
        {
            PlatformIntegration.Instance.RequestPlayersOnline();
            yield return delayBetweenAttempts;
        }
    }

    void PlatformIntegration.IPlatformIntegration_OnPlayersOnline.OnPlayersOnline(int count)
    {
        if (lastPlayerCount == count)
            return;
        var text = (string)onlineText;
        lastPlayerCount = count;
        playerName.UpdateText(PlatformIntegration.Instance.GetPlayerName(), 
            string.Format(text, count));
    }
}
