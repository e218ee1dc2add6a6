/*
 * Shows a task-list entry with localisedString during a wave phase that has special infected, and
 * dismisses it in every other case. It listens for wave status changes between OnEnable and
 * OnDisable. The entry is created through Manager.Add the first time it is needed and kept in
 * callback. It is dismissed and cleared when the state no longer calls for it or when the
 * component is disabled.
 */
using System;
using UnityEngine;

/// <summary>
/// UI SpecialInfected tasklist
/// Show or hide the UI element based on the WaveSystem
/// </summary>
public class ZS_UITaskListManager_SpecialInfected : ZS_UITaskListManagerInterface, ZS_IOnWaveStatusChanged
{
    [SerializeField]
    private LocalisedString localisedString = default;

    private ZS_IUITaskListCallback callback = null;
    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback((ZS_IOnWaveStatusChanged)this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback((ZS_IOnWaveStatusChanged)this);
        if (callback != null)
        {
            callback.Dismiss();
            callback = null;
        }
    }

    public void OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {

        bool shouldActivateElement = false;
        switch (waveStatus)
        {
            case EWaveState.StartOfTheGame:
            case EWaveState.BuildPhase:
            case EWaveState.StartingWavePhase:
                break;
            case EWaveState.WavePhase:
                // Waves above maxWave (9 unless set in the Inspector) never show the entry.
                if (currentWave <= maxWave)
                {
                    // The count is queried with one less than currentWave, so wave 3 asks
                    // GetZombieCount for 2.
                    ZS_WaveSystemClient.GetZombieCount(currentWave - 1, out _, out int specialCount);
                    if (specialCount > 0)
                    {
                        // Creating the entry only when none exists keeps repeated WavePhase events
                        // from adding duplicate entries.
                        if (callback == null)
                        {
                            callback = Manager.Add(0);
                            callback.SetText(localisedString);
                        }
                        shouldActivateElement = true;
                    }
                }

                break;
            default:
                // Any wave state without a case here throws rather than being ignored.
                throw new NotImplementedException(waveStatus.ToString());
        }

        if (!shouldActivateElement)
        {
            if (callback != null)
            {
                callback.Dismiss();
                callback = null;
            }
        }
    }

    [SerializeField]
    private int maxWave = 9;

}
