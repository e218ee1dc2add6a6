/*
 * Singleton that starts the game's global systems at Awake and gathers Unity log errors and
 * asserts for later reporting. Flags set in the inspector choose which managers Initialise starts,
 * in a fixed order. A static log callback fills a queue, and Update empties it into DebugWrapper
 * each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_GlobalInitialiser : Singleton<ZS_GlobalInitialiser>
{
	[SerializeField]
	private bool initialiseOptions = true;

	[SerializeField]
	private bool initialiseGlobalList = true;

	[SerializeField]
	private bool initialiseSceneManager = true;

	[SerializeField]
	private bool initialiseInput = true;

	[SerializeField]
	private bool initialiseUserData = true;

	[SerializeField]
	private bool initialiseLeaderboards = true;

	[SerializeField]
	private bool initialisePlatformIntegration = true;

	[SerializeField]
	private bool initialiseLocalisationSystem = true;

	[SerializeField]
	private bool initialiseAlertManager = true;

	[SerializeField]
	private bool initialiseSkillManager = true;

	[SerializeField]
	private bool initialiseSlowMoManager;

	/// <summary>
	/// Static, so the log callback is added once across every instance and every re-enable.
	/// </summary>
	private static bool sLogMessageReceivedRegistered = false;

	public static bool sDoesMediaFoundationExist = true;

	/// <summary>
	/// Queue filled by the log callback and emptied in Update, so each message is reported once,
	/// from the main loop.
	/// </summary>
	private static List<string> sPost = new List<string>();

	protected override void OnAwake()
	{
		base.OnAwake();
		Initialise();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// The flag is set before the handler is added, and it is never reset, so the handler stays
		// attached for the rest of the run.
		if (!sLogMessageReceivedRegistered)
		{
			sLogMessageReceivedRegistered = true;
			Application.logMessageReceived += LogMessageReceived;
		}
	}

	private static void LogMessageReceived(string condition, string stackTrace, LogType type)
	{
		switch (type)
		{
		case LogType.Error:
			// This one error is not queued; instead it clears sDoesMediaFoundationExist, so other
			// code can check it.
			if (!condition.Contains("Initializing Microsoft Media Foundation failed."))
			{
				sPost.Add("Error received:\n" + condition + "\n\n" + stackTrace);
			}
			else
			{
				sDoesMediaFoundationExist = false;
			}
			break;
		case LogType.Assert:
			sPost.Add("Assert received:\n" + condition + "\n\n" + stackTrace);
			break;
		// Any LogType other than those listed throws here; warnings, logs and exceptions are
		// simply ignored.
		default:
			throw new ArgumentException();
		case LogType.Warning:
		case LogType.Log:
		case LogType.Exception:
			break;
		}
	}

	private void Initialise()
	{
		// Stack trace settings are applied first, so messages logged by the managers below already
		// use them.
		CommonGameSettings.Logging logging = CommonGameSettings<ZS_GameSettings>.Instance.logging;
		Application.SetStackTraceLogType(LogType.Warning, logging.Warning);
		Application.SetStackTraceLogType(LogType.Assert, logging.Assert);
		Application.SetStackTraceLogType(LogType.Log, logging.Log);
		Application.SetStackTraceLogType(LogType.Error, logging.Error);
		Application.SetStackTraceLogType(LogType.Exception, logging.Exception);
		ZS_GlobalStatsManager.Initialise();
		if (initialiseOptions)
		{
			GlobalOptionsManager.Initialise();
		}
		if (initialiseUserData)
		{
			SimpleSingleton<UserDataManager>.Initialise();
		}
		if (initialiseLeaderboards)
		{
			SimpleSingleton<LeaderboardManager>.Initialise();
		}
		if (initialisePlatformIntegration)
		{
			// The value is discarded; only the access to Instance matters.
			_ = PlatformIntegration.Instance;
		}
		if (initialiseLocalisationSystem)
		{
			// The language comes from PlatformIntegration.Instance even when
			// initialisePlatformIntegration is false.
			LocalisationLanguageTypes.ELanguage currentLanguage = PlatformIntegration.Instance.GetCurrentLanguage();
			LocalisationManager.Initialise(forceReload: false, currentLanguage);
		}
		if (initialiseGlobalList)
		{
			SimpleSingleton<ZS_GlobalList>.Initialise();
		}
		if (initialiseSceneManager)
		{
			ZS_SceneManager.Initialise();
		}
		if (initialiseInput)
		{
			ZS_Input.Initialise();
		}
		if (initialiseAlertManager)
		{
			AlertManager.Initialise();
		}
		if (initialiseSlowMoManager)
		{
			ZS_SlowMoManager.Initialise();
		}
		if (initialiseSkillManager)
		{
			ZS_SkillManager.InitialisePlayer();
		}
		// These two run whatever the flags say, as does the stats manager above.
		CrashManager.Initialis();
		ZS_DynamicContentManager.Initialise();
	}

	protected void Update()
	{
		OptionsContainer currentOptions = GlobalOptionsManager.CurrentOptions;
		// Fog settings are updated every frame, before the early return for an empty queue.
		GlobalOptionsManager.UpdateFogSettings(ref currentOptions);
		if (sPost.Count <= 0)
		{
			return;
		}
		foreach (string item in sPost)
		{
			// Messages about FMOD, and this graphics handle message, are passed with Ignore
			// severity; all others use the default severity.
			if (item.StartsWith("Cannot create FMOD::Sound instance for clip"))
			{
				DebugWrapper.LogException(item, DebugWrapper.ErrorSeverity.Ignore);
			}
			else if (item.Contains("FMOD") || item.StartsWith("Got null handle from IDXGIResource::GetSharedHandle"))
			{
				DebugWrapper.LogException(item, DebugWrapper.ErrorSeverity.Ignore);
			}
			else
			{
				DebugWrapper.LogException(item);
			}
		}
		// The queue is cleared only after every message is handled.
		sPost.Clear();
	}
}
