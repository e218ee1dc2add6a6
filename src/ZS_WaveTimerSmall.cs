/*
 * Shows the time to the next wave as minutes and seconds, checking each frame and rewriting the
 * text only when either value changes.
 */
using System;
using UnityEngine;

public class ZS_WaveTimerSmall : MonoBehaviour
{
    [SerializeField]
    private ZS_TextObjectUI timerElement;

	/// <summary>
	/// int.MaxValue never matches a real value, so the first update always writes.
	/// </summary>
	private int lastMinutes = int.MaxValue;
	private int lastSeconds = int.MaxValue;

	protected void Awake()
	{
		timerElement.Start(this);
        UpdateState();
	}

    protected void LateUpdate()
    {
        UpdateState();
    }

    private void UpdateState()
    {
		ZS_WaveSystemClient waveSystemClient = SingletonBase<ZS_WaveSystemClient>.Instance;
		// Without a wave system instance, the text keeps its last value.
		if (!waveSystemClient)
			return;

		TimeSpan timeSpan = TimeSpan.FromSeconds(waveSystemClient.NextWaveIn);
		// TimeSpan.Minutes is only the minutes part, without hours. For example, 3725 s shows 2
		// minutes and 5 seconds.
		int minutes = timeSpan.Minutes;
		int seconds = timeSpan.Seconds;

		if (lastMinutes != minutes || lastSeconds != seconds)
		{
			lastMinutes = minutes;
			lastSeconds = seconds;

			timerElement.UpdateText(minutes, seconds);
		}
    }
}
