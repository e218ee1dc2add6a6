/*
 * Drives a large seconds-and-milliseconds countdown to the next wave, shown only while the wave
 * state is StartingWavePhase. It plays a tick sound as the remaining time drops below each whole
 * second from 5 down to 1. Awake starts both text elements, reserves two sound instances, runs one
 * update and hides the transition instantly. After that, LateUpdate repeats UpdateState every
 * frame.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Child canvas groups of the ZS_WaveInformationUI canvas
/// </summary>
public class ZS_WaveStuffUI : ZS_MonoBehaviour
{
    private int lastSeconds = int.MaxValue, lastMilliseconds = int.MaxValue;

    [SerializeField]
    private ZS_TextObjectUI biggerTimerElementLeft = default;
    [SerializeField]
    private ZS_TextObjectUI biggerTimerElementRight = default;
    [SerializeField]
    private float showAtSeconds = 5f;
    [SerializeField]
    private CanvasGroupTransition biggerTimerTransition = default;

    private static readonly float[] kCountdownTimerPoints = new float[] {
        5f,
        4f,
        3f,
        2f,
        1f,
    };
    [SerializeField]
    private AudioCollection countdownTimer = default;
    [SerializeField]
    private AudioMixerGroup countdownTimerGroup = default;

    /// <summary>
    /// Starting at float.MaxValue means the first update treats every point above the current time
    /// as crossed. For example, 3.5 s at the first check plays one tick.
    /// </summary>
    private double lastSecondsTotal = float.MaxValue;

    protected void Awake()
    {
        biggerTimerElementLeft.Start(this, 0);
        biggerTimerElementRight.Start(this, 0);
        biggerTimerTransition.DisableObjectOnDisable = false;

        ZS_UISoundManager.ReserveInstances(countdownTimer, countdownTimerGroup, 2);
        UpdateState();
        biggerTimerTransition.EnableInstantly(false);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void LateUpdate()
    {
        UpdateState();
    }

    private void UpdateState()
    {
        ZS_WaveSystemClient waveClient = ZS_WaveSystemClient.Instance;
        // Returns early while no wave system instance exists.
        if (!waveClient)
            return;

        TimeSpan time;
        try
        {
            // TimeSpan.FromSeconds throws for NaN or values outside the TimeSpan range. Such a
            // frame is logged and skipped, leaving the previous display.
            time = TimeSpan.FromSeconds(waveClient.NextWaveIn);
        }
        catch (Exception)
        {
            DebugWrapper.LogException($"Error on TimeSpan.FromSeconds for {waveClient.NextWaveIn}", DebugWrapper.ErrorSeverity.Projects);
            return;
        }

        UpdateBigTimer(time, waveClient.CurrentWaveState == EWaveState.StartingWavePhase);
    }

    private void UpdateBigTimer(TimeSpan time, bool enabled)
    {
        biggerTimerTransition.Enable(enabled);

        int ss, ms;
        // Negative remaining time shows 0 and 0 instead of negative digits.
        if (time.TotalMilliseconds >= 0)
        {
            ss = time.Seconds;
            ms = time.Milliseconds;
        }
        else
        {
            ss = 0;
            ms = 0;
        };

        // Sound checks and text updates run only when the displayed seconds or milliseconds
        // change.
        if (lastSeconds != ss || lastMilliseconds != ms)
        {
            double totalSeconds = time.TotalSeconds;
            //UI element is supposed to calculate when animation should start and reset etc.,
            //However, best to have this here to check for invalid state changes, and if there are multiple
            foreach (float timePoint in kCountdownTimerPoints)
            {
                // A point counts as crossed when the previous time was at or above it and the new
                // time is below it. Going from 5.02 to 4.98 crosses 5. The break means one tick
                // per update even if a frame jumps from 5.1 to 2.9 past several points.
                if (timePoint <= lastSecondsTotal && totalSeconds < timePoint)
                {
                    ZS_UISoundManager.Play(countdownTimer, this);
                    break;//foreach
                }
            }

            lastSecondsTotal = totalSeconds;

            // The assignments store the shown values for the change check on the next frame.
            biggerTimerElementLeft.UpdateText(lastSeconds = ss);
            biggerTimerElementRight.UpdateText(lastMilliseconds = ms);
        }
    }
}
