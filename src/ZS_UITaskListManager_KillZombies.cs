/*
 * Shows one of two kill-zombies lines depending on the wave state, each at priority -100 so it
 * sits above default lines. StartOfTheGame shows startOfTheGameString and WavePhase shows
 * startingWavePhaseString, and each of these dismisses the other's line. BuildPhase and
 * StartingWavePhase dismiss both lines. Each line is tracked in its own field, and a null field
 * means that line is not shown.
 */
using System;

public class ZS_UITaskListManager_KillZombies : ZS_UITaskListManagerInterface, ZS_IOnWaveStatusChanged
{
    [UnityEngine.SerializeField]
    private LocalisedString startOfTheGameString;
    [UnityEngine.SerializeField]
    private LocalisedString startingWavePhaseString;

    private ZS_IUITaskListCallback startOfTheGameCallback;
    private ZS_IUITaskListCallback startingWavePhaseCallback;

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnWaveStatusChanged>(this);
    }
    /// <summary>
    /// Disabling only unregisters the callback, so any line already shown stays in the list.
    /// </summary>
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWaveStatusChanged>(this);
    }

    public void OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        switch (waveStatus)
        {
            case EWaveState.StartOfTheGame:
                // The null check stops a repeated StartOfTheGame event from adding a second line.
                if(this.startOfTheGameCallback == null)
                {
                    this.startOfTheGameCallback = this.Manager.Add(-100);
                    this.startOfTheGameCallback.SetText(this.startOfTheGameString);
                }
                if(this.startingWavePhaseCallback != null)
                {
                    this.startingWavePhaseCallback.Dismiss();
                    this.startingWavePhaseCallback = null;
                }
                break;
            case EWaveState.WavePhase:
                // The line held in startingWavePhaseCallback is created on WavePhase, not on
                // StartingWavePhase.
                if (this.startingWavePhaseCallback == null)
                {
                    this.startingWavePhaseCallback = this.Manager.Add(-100);
                    this.startingWavePhaseCallback.SetText(this.startingWavePhaseString);
                }
                if(this.startOfTheGameCallback != null)
                {
                    this.startOfTheGameCallback.Dismiss();
                    this.startOfTheGameCallback = null;
                }
                break;
            case EWaveState.BuildPhase:
            case EWaveState.StartingWavePhase:
                if (this.startOfTheGameCallback != null)
                {
                    this.startOfTheGameCallback.Dismiss();
                    this.startOfTheGameCallback = null;
                }
                if (this.startingWavePhaseCallback != null)
                {
                    this.startingWavePhaseCallback.Dismiss();
                    this.startingWavePhaseCallback = null;
                }
                break;

            default:
                // Any unlisted wave state throws NotImplementedException.
                throw new NotImplementedException(waveStatus.ToString());
        }
    }
}
