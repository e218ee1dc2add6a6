using UnityEngine;

/// <summary>
/// Slows the game down for a while (a kill streak offline) and brings it back to normal speed.
/// CurrentTimeScale lets reload animations make up for the slow motion.
/// </summary>
public class ZS_SlowMoManager : PersistentSingleton<ZS_SlowMoManager>
{
	private const float kSlowMoTimeScale = 0.3f;

	private float currentTimeScale = 1f;
	public float CurrentTimeScale => currentTimeScale;

	/// <summary>
	/// Real seconds left of the current slow motion.
	/// </summary>
	private float slowMoTimeLeft;

	public static void Initialise()
	{
		if (Instance == null)
		{
			new GameObject("SlowMoManager", typeof(ZS_SlowMoManager));
		}
	}

	/// <summary>
	/// A new slow motion while one runs restarts the duration.
	/// </summary>
	public static void StartSlowMo(float duration)
	{
		Initialise();
		Instance.slowMoTimeLeft = duration;
		Instance.SetTimeScale(kSlowMoTimeScale);
	}

	protected void Update()
	{
		// Counted in real time so the duration is what the player sees; a pause (time scale 0)
		// holds it.
		if (slowMoTimeLeft <= 0f || Time.timeScale <= 0f)
		{
			return;
		}
		slowMoTimeLeft -= Time.unscaledDeltaTime;
		if (slowMoTimeLeft <= 0f)
		{
			SetTimeScale(1f);
		}
	}

	private void SetTimeScale(float timeScale)
	{
		currentTimeScale = timeScale;
		Time.timeScale = timeScale;
		if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnSlowMoChanged>.ShouldCall())
		{
			ZS_IOnSlowMoChangedHelper.Call(timeScale);
		}
	}
}
