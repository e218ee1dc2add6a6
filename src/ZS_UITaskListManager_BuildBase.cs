/*
 * Shows a single localised hint on the task list during the build phase and removes it when the
 * game or any wave phase starts. Callbacks are registered only while the component is enabled.
 * Entering build mode disables the component, and OnDisable both unregisters and dismisses the
 * hint, so the hint stays gone until the component is enabled again.
 */
using System;

public class ZS_UITaskListManager_BuildBase : ZS_UITaskListManagerInterface, ZS_IOnWaveStatusChanged, ZS_IOnBuildModeEntered
{
    [UnityEngine.SerializeField]
    private LocalisedString localisedString;

    private ZS_IUITaskListCallback callback;

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnWaveStatusChanged>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildModeEntered>(this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWaveStatusChanged>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildModeEntered>(this);

        // Dismissing here keeps the line from lingering in the manager after this component stops
        // listening.
        if(callback != null)
        {
            callback.Dismiss();
            callback = null;
        }
    }

    public void OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        switch (waveStatus)
        {
            case EWaveState.StartOfTheGame:
            case EWaveState.StartingWavePhase:
            case EWaveState.WavePhase:
                if (callback != null)
                {
                    callback.Dismiss();
                    callback = null;
                }
                break;
            case EWaveState.BuildPhase:
                if(callback == null)
                {
                    // The null check means repeated BuildPhase events keep only one line.
                    callback = this.Manager.Add();
                    callback.SetText(this.localisedString);
                }
                break;

            default:
                // Any wave state not listed here throws NotImplementedException.
                throw new NotImplementedException(waveStatus.ToString());
        }
    }

    void ZS_IOnBuildModeEntered.OnBuildModeEntered(ZS_PlayerControl player, bool entered)
    {
        if(entered)
        {
            this.enabled = false;
        }
    }
}
