// Stand-in for the weather package's UniStormSystem: holds the time of day (m_TimeFloat, 0 to 1 over a day), advances it while TimeFlow is on, follows the local clock while RealWorldTime is on, and holds the player and camera it follows; nothing is drawn.
using System;
using UnityEngine;

public class UniStormSystem : MonoBehaviour
{
	public enum EnableFeature
	{
		Enabled,
		Disabled
	}

	public enum CurrentTimeOfDayEnum
	{
		Morning,
		Day,
		Evening,
		Night
	}

	public EnableFeature TimeFlow = EnableFeature.Enabled;
	public EnableFeature RealWorldTime = EnableFeature.Disabled;
	// Minutes for a whole day while TimeFlow is on.
	public int DayLength = 10;
	public float m_TimeFloat;
	public Transform PlayerTransform;
	public Camera PlayerCamera;

	/// <summary>
	/// Morning from 6:00, day from 12:00, evening from 17:00, night from 20:00.
	/// </summary>
	public CurrentTimeOfDayEnum CurrentTimeOfDay
	{
		get
		{
			float hour = m_TimeFloat * 24f;
			if (hour >= 6f && hour < 12f) return CurrentTimeOfDayEnum.Morning;
			if (hour >= 12f && hour < 17f) return CurrentTimeOfDayEnum.Day;
			if (hour >= 17f && hour < 20f) return CurrentTimeOfDayEnum.Evening;
			return CurrentTimeOfDayEnum.Night;
		}
	}

	void Update()
	{
		if (RealWorldTime == EnableFeature.Enabled)
		{
			DateTime now = DateTime.Now;
			m_TimeFloat = now.Hour / 24f + now.Minute / 1440f;
		}
		else if (TimeFlow == EnableFeature.Enabled)
		{
			m_TimeFloat += Time.deltaTime / (DayLength * 60f);
			if (m_TimeFloat >= 1f)
			{
				m_TimeFloat -= 1f;
			}
		}
	}
}
