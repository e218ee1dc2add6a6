/*
 * Shows a purchase-upgrades line during the build phase and removes it when the game or any wave
 * phase starts. Opening the shop disables the component, and OnDisable unregisters both callbacks
 * and dismisses the line. The hint then stays hidden until the component is enabled again.
 */
using System;

public class ZS_UITaskListManager_PurchaseUpgrades : ZS_UITaskListManagerInterface, ZS_IOnWaveStatusChanged, ZS_IOnShowShop
{
    [UnityEngine.SerializeField]
    private LocalisedString localisedString;

    private ZS_IUITaskListCallback callback;

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnWaveStatusChanged>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnShowShop>(this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWaveStatusChanged>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnShowShop>(this);

        // This keeps the line from staying in the manager after the component stops listening.
        if(this.callback != null)
        {
            this.callback.Dismiss();
            this.callback = null;
        }
    }

    public void OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        switch (waveStatus)
        {
            case EWaveState.StartOfTheGame:
            case EWaveState.StartingWavePhase:
            case EWaveState.WavePhase:
                if (this.callback != null)
                {
                    this.callback.Dismiss();
                    this.callback = null;
                }
                break;
            case EWaveState.BuildPhase:
                // The null check means repeated BuildPhase events keep only one line.
                if (this.callback == null)
                {
                    this.callback = this.Manager.Add();
                    this.callback.SetText(this.localisedString);
                }
                break;

            default:
                // Any unlisted wave state throws NotImplementedException.
                throw new NotImplementedException(waveStatus.ToString());
        }
    }

    void ZS_IOnShowShop.OnShowShop(ZS_PlayerControl player, bool show)
    {
        if(show)
        {
            this.enabled = false;
        }
    }
}
