/*
 * Shows the build-mode panels from two events: whether the player may enter build mode, and
 * whether build mode was entered. The prompt group appears only when enabling is asked for and
 * entry is allowed; entering build mode swaps it for the enabled group. Start syncs with the wave
 * system's current state, and OnEnable toggles the build light from the building manager's
 * setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_BuildModeManagerUI : ZS_MonoBehaviour, ZS_IOnCanEnterBuildMode, ZS_IOnBuildModeEntered
{
	[SerializeField]
	private CanvasGroupTransition disableCanvasGroup;
	[SerializeField]
	private CanvasGroupTransition enabledCanvasGroup;

	[SerializeField]
	private Light buildingLight;

	private bool canEnterBuildMode;

	protected void Awake()
	{
		// Starts hidden, and canEnterBuildMode stays false until the first can-enter callback.
		EnableBuildManagerUI(false);
	}

	protected void Start()
	{
		ZS_WaveSystemClient waveSystemClient = SingletonBase<ZS_WaveSystemClient>.Instance;
		if(waveSystemClient != null)
		{
			// In the build phase this still shows nothing unless entry was already allowed; any
			// unlisted wave state throws.
			switch(waveSystemClient.CurrentWaveState)
			{
				case EWaveState.BuildPhase:
					EnableBuildManagerUI(true);
					break;
				case EWaveState.StartOfTheGame:
				case EWaveState.StartingWavePhase:
				case EWaveState.WavePhase:
					EnableBuildManagerUI(false);
					break;
				default:
					throw new System.NotImplementedException();
			}
		}
		else
		{
			Debug.LogWarning("Trying to initialise the ui for build mode manager, but couldn't find an active instance of ZS_WaveSystem, defaulting to off", this);
		}
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnCanEnterBuildMode>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildModeEntered>(this);

		buildingLight.gameObject.SetActive(ZS_BuildingManager.Instance.EnableBuildLight);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnCanEnterBuildMode>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildModeEntered>(this);
	}

	public void EnableBuildManagerUI(bool enable)
	{
		if(enable && canEnterBuildMode)
		{
			// enable is true here, so the prompt group turns on and the build-mode group stays
			// off.
			disableCanvasGroup.Enable(enable);
			enabledCanvasGroup.Enable(false);
		}
		else
		{
			disableCanvasGroup.Enable(false);
			enabledCanvasGroup.Enable(false);
		}
	}

	public void OnCanEnterBuildMode(bool canEnter)
	{
		canEnterBuildMode = canEnter;
		EnableBuildManagerUI(canEnter);
	}

	void ZS_IOnBuildModeEntered.OnBuildModeEntered(ZS_PlayerControl player, bool entered)
	{
		// Ignored while entry isn't allowed, so both groups stay hidden.
		if(canEnterBuildMode)
		{
			disableCanvasGroup.Enable(!entered);
			enabledCanvasGroup.Enable(entered);
		}
	}
}
