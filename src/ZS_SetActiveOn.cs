/*
 * Sets a chosen object active or inactive when a global callback fires. The generic base registers
 * a callback object and applies targetState, while each subclass passes itself as that object and
 * decides which wave state triggers the change.
 */
using UnityEngine;

public class ZS_SetActiveOn<Callback_t> : ZS_MonoBehaviour where Callback_t : class, GlobalCallbackSystem.GlobalCallbackInterface
{
	[SerializeField] private GameObject activateObject;
	[SerializeField] protected bool targetState = true;

	private Callback_t callbackObject;
	
	/// <summary>
	/// Must run before Awake; both subclasses call it from their constructor.
	/// </summary>
	protected void Init( Callback_t callback )
	{
		callbackObject = callback;
	}

	protected void Awake()
	{
		// Registration lasts from Awake until OnDestroy, so disabled components still react.
		GlobalCallbackSystem.RegisterCallback(callbackObject);
	}

	protected void OnDestroy()
	{
		GlobalCallbackSystem.UnregisterCallback(callbackObject);
	}

	protected void Perform()
	{
		activateObject.SetActive( targetState );
	}
}

public class ZS_SetActiveOnWaveEnded : ZS_SetActiveOn<ZS_IOnWaveStatusChanged>, ZS_IOnWaveStatusChanged
{
	private ZS_SetActiveOnWaveEnded()
	{
		Init(this);
	}

	public void OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
	{
		switch (waveStatus)
		{
			case EWaveState.BuildPhase:
			{
				Perform();
				break;
			}
			case EWaveState.StartOfTheGame:
			case EWaveState.StartingWavePhase:
			case EWaveState.WavePhase:
				break;
			default:
				// Any wave state not listed above throws.
				throw new System.NotImplementedException();
		}
	}
}

public class ZS_SetActiveOnWaveStarted : ZS_SetActiveOn<ZS_IOnWaveStatusChanged>, ZS_IOnWaveStatusChanged
{
	private ZS_SetActiveOnWaveStarted()
	{
		Init(this);
	}

	public void OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
	{
		// Only the wave phase triggers; all other states are ignored.
		if (waveStatus == EWaveState.WavePhase)
		{
			Perform();
		}
	}
}
