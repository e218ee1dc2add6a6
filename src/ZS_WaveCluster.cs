/*
 * Switches which canvas-group transitions are visible as the wave state changes. Every state first
 * disables all groups and then enables its own set. On entering the build phase it shows the
 * wave-cleared set and schedules a switch to the timer set five seconds later through callAfter
 * and callAt. Update runs that action once when its time comes. performedWaveClear and the pending
 * callAfter keep repeated BuildPhase events from restarting this sequence.
 */
using System;
using UnityEngine;

/// <summary>
/// Toggles between groups of UI elements to show a task, and then hide it when done
/// </summary>
public class ZS_WaveCluster : ZS_MonoBehaviour, ZS_IOnWaveStatusChanged
{
    /// <summary>
    /// Each value needs a case in Enable; a value without one makes DisableAll throw.
    /// </summary>
    private enum EGroups
    {
        Alive,
        NormalCount,
        WaveTimer,
        WaveCleared,
        TimeRemaining,
        WaveText,
        WaveCount,
    }

    //Normal WavePhase
    [SerializeField]
    private CanvasGroupTransition transitionAlive = default;
    [SerializeField]
    private CanvasGroupTransition transitionNormalCount = default;
    //BuildPhase
    [SerializeField]
    private CanvasGroupTransition transitionWaveTimer = default;
    [SerializeField]
    private CanvasGroupTransition transitionWaveCleared = default;
    [SerializeField]
    private CanvasGroupTransition transitionTimeRemaining = default;
    //General wave timing
    [SerializeField]
    private CanvasGroupTransition transitionWaveText = default;
    [SerializeField]
    private CanvasGroupTransition transitionWaveCount = default;

    /// <summary>
    /// Holds at most one pending action; callAt is the Time.time at which Update runs it.
    /// </summary>
    private System.Action callAfter = null;
    private float callAt = -1f;

    private bool performedWaveClear = false;

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback((ZS_IOnWaveStatusChanged)this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback((ZS_IOnWaveStatusChanged)this);
    }

    protected void Update()
    {
        // The action runs once and is then cleared, so it does not repeat on later frames.
        if (callAfter != null && Time.time >= callAt)
        {
            callAfter();
            callAfter = null;
        }
    }
    void ZS_IOnWaveStatusChanged.OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        //Reset
        if (waveStatus != EWaveState.BuildPhase)
            callAfter = null;

        switch (waveStatus)
        {
            case EWaveState.StartOfTheGame:
                DisableAll();
                Enable(true, EGroups.Alive, EGroups.WaveCount, EGroups.WaveText);
                performedWaveClear = false;
                break;
            case EWaveState.BuildPhase:
                // For example, the first BuildPhase shows the cleared groups and schedules the
                // switch for now + 5 s. A second BuildPhase within those 5 s finds callAfter set
                // and does nothing. Later BuildPhase events find performedWaveClear true and also
                // do nothing, until another state clears the flag.
                if (!performedWaveClear && callAfter == null)
                {
                    DisableAll();
                    Enable(true, EGroups.WaveCleared, EGroups.WaveText);
                    callAt = Time.time + 5f;
                    callAfter = () =>
                    {
                        DisableAll();
                        Enable(true, EGroups.WaveTimer, EGroups.WaveCount, EGroups.WaveText);
                        performedWaveClear = true;
                    };
                }
                else
                {
                    //Don't want to set the states when nothing has changed, it'll reset the timers
                }
                break;
            case EWaveState.StartingWavePhase:
                DisableAll();
                Enable(true, EGroups.NormalCount, EGroups.WaveCount, EGroups.WaveText);
                performedWaveClear = false;
                break;
            case EWaveState.WavePhase:
                DisableAll();
                Enable(true, EGroups.Alive, EGroups.WaveCount, EGroups.WaveText);
                performedWaveClear = false;
                break;
            default:
                throw new NotImplementedException(waveStatus.ToString());
        }
    }

    private void DisableAll()
    {
        // Disables every value of EGroups, which is why each value needs a case in Enable.
        foreach (EGroups type in EnumHelper<EGroups>.GetValues())
        {
            Enable(false, type);
        }
    }

    /// <summary>
    /// Accepts any number of groups and applies the same enable flag to each; an unknown group
    /// throws.
    /// </summary>
    private void Enable(bool enable, params EGroups[] groups)
    {
        foreach (EGroups group in groups)
        {
            switch (group)
            {
                case EGroups.Alive:
                    transitionAlive.Enable(enable);
                    break;
                case EGroups.WaveTimer:
                    transitionWaveTimer.Enable(enable);
                    break;
                case EGroups.WaveCleared:
                    transitionWaveCleared.Enable(enable);
                    break;
                case EGroups.NormalCount:
                    transitionNormalCount.Enable(enable);
                    break;
                case EGroups.WaveCount:
                    transitionWaveCount.Enable(enable);
                    break;
                case EGroups.WaveText:
                    transitionWaveText.Enable(enable);
                    break;
                case EGroups.TimeRemaining:
                    transitionTimeRemaining.Enable(enable);
                    break;
                default:
                    throw new NotImplementedException(group.ToString());
            }
        }
    }
}
