/*
 * Turns the child lights on at night and off otherwise. The weather system's time of day is polled
 * every frame, and the lights change only when it switches between night and not-night.
 */
using UnityEngine;

public class ZS_TurnLightOnAtNight : ZS_MonoBehaviour
{
	private Light[] lights;
	/// <summary>
	/// Starts false, so Awake switches all lights off before the first night check.
	/// </summary>
	bool			active = false;

	protected void Awake()
	{
		// Lights are gathered once, so lights added later are not controlled.
		GetComponentsInChildren( out lights, true );
		SetLights( active );
	}

	protected void Update()
	{
		bool isNight = ZS_WeatherSystem.Instance.CurrentTimeOfDayType() == UniStormSystem.CurrentTimeOfDayEnum.Night;

		if ( isNight != active )
		{
			active = isNight;
			SetLights( active );
		}
	}

	private void SetLights( bool isActive )
	{
		foreach ( Light l in lights )
		{
			l.enabled = active;
		}
	}
}
