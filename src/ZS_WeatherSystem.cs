/*
 * Owns a UniStorm instance created lazily from a prefab, with its own time flow and real-world
 * time turned off, and drives its time of day through m_TimeFloat, a 0–1 fraction of a day. Each
 * public setter stops running coroutines first, so only one time transition runs at once. Smooth
 * transitions only move forward, at transitionMinutesPerSecond game minutes per real second, and
 * wrap past midnight when the target is earlier than the current time.
 */
using System;
using System.Collections;
using UnityEngine;
using EnableFeature = UniStormSystem.EnableFeature;
using CurrentTimeOfDayEnum = UniStormSystem.CurrentTimeOfDayEnum;

public class ZS_WeatherSystem : Singleton<ZS_WeatherSystem>
{
	[SerializeField] UniStormSystem prefab;
	[SerializeField] float transitionMinutesPerSecond = 60;
	UniStormSystem uniStormSystem;
	UniStormManager uniStormManager;
	public UniStormSystem UniStormSystem
	{
		get
		{
			// Initialising here makes the property usable before Awake has run.
			Initialise ();
			return uniStormSystem;
		}
	}
	protected override void OnAwake ()
	{
		base.OnAwake ();
		Initialise ();
	}
	protected override void OnEnable ()
	{
		base.OnEnable ();
		Initialise ();
	}
	void Initialise ()
	{
		// Guard that lets Awake, OnEnable and the property getter all call this without spawning
		// twice.
		if (uniStormSystem != null)
			return;
		uniStormSystem = Instantiate (prefab, transform);
		uniStormSystem.name = "UniStorm System";
		uniStormManager = uniStormSystem.GetComponentInChildren<UniStormManager> ();
		uniStormSystem.TimeFlow = EnableFeature.Disabled;
		UniStormSystem.RealWorldTime = EnableFeature.Disabled;
		uniStormSystem.m_TimeFloat = 0;
	}
	/// <summary>
	/// Uses the field directly, so this needs Initialise to have run already.
	/// </summary>
	public void SetPlayerTransform (Transform playerTransform)
	{
		uniStormSystem.PlayerTransform = playerTransform;
	}
	public void OnPlayerTransformDestroyed (Transform playerTransform)
	{
	}
	public void SetPlayerCamera (Camera playerCamera)
	{
		uniStormSystem.PlayerCamera = playerCamera;
	}
	public CurrentTimeOfDayEnum CurrentTimeOfDayType ()
	{
		return uniStormSystem.CurrentTimeOfDay;
	}
	public void SetTime_Realtime (bool instantanious)
	{
		StopAllCoroutines ();
		StartCoroutine (UpdateTimeRealtime (instantanious));
	}
	IEnumerator UpdateTimeRealtime (bool instantanious)
	{
		// 18:30 gives 18/24 + 30/1440 ≈ 0.771; real-world time is enabled only after the
		// transition reaches it.
		var time = DateTime.Now.Hour / 24f + DateTime.Now.Minute / 1440f;
		yield return SetTimeCommon (time, instantanious);
		UniStormSystem.RealWorldTime = EnableFeature.Enabled;
	}
	/// <summary>
	/// Applies the time at once, with no coroutine or transition.
	/// </summary>
	public void SetTime_now (ZS_LevelTimeInformation.Time time)
	{
		StopAllCoroutines ();
		UniStormSystem.RealWorldTime = EnableFeature.Disabled;
		UniStormSystem.m_TimeFloat = time.GetTime ();
	}
	public void SetTime (ZS_LevelTimeInformation.Time time, bool instantanious = false)
	{
		StopAllCoroutines ();
		StartCoroutine (SetTimeCommon (time.GetTime (), instantanious));
	}
	IEnumerator SetTimeCommon (float time, bool instantanious = false)
	{
		UniStormSystem.RealWorldTime = EnableFeature.Disabled;
		yield return null;
		time = ZS_Utilities.WrapNumber (time, 0, 1);
		if (instantanious)
			uniStormSystem.m_TimeFloat = time;
		else
		{
			// Converts to a day fraction per second: 60/1440 ≈ 0.0417, so a full day passes in 24
			// seconds.
			float timeTransitionSpeed = transitionMinutesPerSecond / 1440;
			// From 0.9 towards 0.1 the time climbs past 1, wraps to about 0 and then runs to 0.1;
			// at the default speed that takes about 4.8 seconds.
			bool wrap = uniStormSystem.m_TimeFloat > time;
			while (true)
			{
				uniStormSystem.m_TimeFloat += Time.deltaTime * timeTransitionSpeed;
				if (wrap)
				{
					if (uniStormSystem.m_TimeFloat > 1)
					{
						wrap = false;
						uniStormSystem.m_TimeFloat--;
					}
				} else
				{
					uniStormSystem.m_TimeFloat = ZS_Utilities.WrapNumber (uniStormSystem.m_TimeFloat, 0, 1);
					if (!wrap && uniStormSystem.m_TimeFloat >= time)
					{
						uniStormSystem.m_TimeFloat = time;
						break;
					}
				}
				yield return null;
			}
		}
	}
}
