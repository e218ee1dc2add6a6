/*
 * Shows a countdown entry in the task list during the build phase, filling localisedString with
 * the minutes and seconds left in NextWaveIn. The entry is added when BuildPhase arrives and
 * dismissed on the other listed states. While it exists, LateUpdate refreshes its text every
 * frame.
 */
using System;
using UnityEngine;

/// <summary>
/// UI WaveTimer tasklist
/// Show or hide the UI element based on the WaveSystem
/// </summary>
public class ZS_UITaskListManager_WaveTimer : ZS_UITaskListManagerInterface, ZS_IOnWaveStatusChanged
{
    [SerializeField]
    private LocalisedString localisedString = default;

    //We update the text on lateUpdate, ensure they both are called to begin with
    private int lastMinutes = int.MaxValue, lastSeconds = int.MaxValue;

    private ZS_IUITaskListCallback callback = null;
    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback((ZS_IOnWaveStatusChanged)this);
    }
    protected void OnDisable()
    {

        GlobalCallbackSystem.UnregisterCallback((ZS_IOnWaveStatusChanged)this);
    }

    protected void LateUpdate()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        if (callback != null)
        {
            TimeSpan time = TimeSpan.FromSeconds(ZS_WaveSystemClient.Instance.NextWaveIn);
            // Text is only rebuilt when the displayed minute or second changes. For example, 75.4
            // s becomes 1 minute 15 seconds and stays unchanged until the second ticks.
            if(lastMinutes != time.Minutes || lastSeconds != time.Seconds)
            {
                // The assignments inside the call store the values just shown, so the next frame
                // compares against them.
                callback.SetText(string.Format(localisedString, lastMinutes = time.Minutes, lastSeconds = time.Seconds));
            }
        }
    }

    public void OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        switch (waveStatus)
        {
            case EWaveState.BuildPhase:
                if (callback == null)
                {
                    callback = Manager.Add(-100);
                }

                // Filling the text right away keeps the new entry from waiting for the next
                // LateUpdate.
                UpdateText();
                break;
            case EWaveState.StartOfTheGame:
            case EWaveState.StartingWavePhase:
            case EWaveState.WavePhase:
                if (callback != null)
                {
                    callback.Dismiss();
                    callback = null;
                }
                break;
            default:
                throw new NotImplementedException(waveStatus.ToString());
        };
    }
}
