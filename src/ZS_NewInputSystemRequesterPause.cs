/*
 * Toggles pause when the pause control is pressed, by broadcasting ZS_IOnPauseGame instead of
 * changing state directly. The handler calls SetPausing and then switches the pause camera.
 * SetPausing stops time, pitch and music only when not connected or offline, and records the
 * paused state on the game manager in every case. While paused, the requester claims every control
 * bit.
 */
using UnityEngine;

public class ZS_NewInputSystemRequesterPause : ZS_NewInputSystemRequester, ZS_IOnPauseGame
{
	private bool pauseShowing;
	/// <summary>
	/// -1 means no volume is saved, which also marks that no local pause is in effect.
	/// </summary>
	private float savedMusicVolume = -1f;

	[SerializeField]
	private DatabaseValueFloat targetMusicVolume;

	public override bool IsRequesterActive
	{
		get
		{
			return pauseShowing;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		GlobalCallbackSystem.RegisterCallback<ZS_IOnPauseGame>(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPauseGame>(this);

		// Disabling always resumes, so time and audio are not left stopped.
		SetPausing(false);
	}

	public override long UpdateRequester(ZS_NewInputSystemContainer container)
	{
		long bitmask = base.UpdateRequester(container);

		// Without a server manager, pause input is ignored and the base mask is returned
		// unchanged.
		if (SingletonBase<ZS_ServerManagment>.Instance == null)
			return bitmask;

		bool pausePressed = container.GetButtonDown(ControlsSettings.ControlType.PauseGame);
		if (pausePressed) {
			// toggle pause
			bool pausing = !pauseShowing;
			if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPauseGame>.ShouldCall()) {
				ZS_IOnPauseGameHelper.Call(pausing);
			}
		}

		// While paused the mask becomes every control bit; on the frame of a press that does not
		// leave pause showing, only the PauseGame bit is added.
		if (pauseShowing)
			bitmask = ControlsSettings.MaxControlBits();
		else if (pausePressed)
			bitmask |= ControlTypeExtensions.BitShift(ControlsSettings.ControlType.PauseGame);

		return bitmask;
	}

	void ZS_IOnPauseGame.OnPauseGame(bool pausing)
	{
		SetPausing(pausing);

		SingletonBase<ZS_PauseCameraController>.Instance.Activate(pauseShowing);
	}

	private void SetPausing(bool pausing) {
		PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;

		// Time, pitch and music are only changed when not connected or in an offline session.
		if (!matchmaking.IsConnected || matchmaking.IsOffline) {
			if (pausing) {
				savedMusicVolume = ZS_MusicPlayer.CurrentVolume;
				ZS_MusicPlayer.SetVolume(targetMusicVolume);
				SetPitch(0f);
				Time.timeScale = 0f;
			}
			else {
				// Resuming without a saved volume leaves volume, pitch and timeScale as they are.
				if (savedMusicVolume >= 0f) {
					ZS_MusicPlayer.SetVolume(savedMusicVolume);
					savedMusicVolume = -1f;

					SetPitch(1f);
					Time.timeScale = 1f;
				}
			}
		}

		// Set in both online and offline play, even when time was not stopped.
		pauseShowing = pausing;
		SingletonBase<ZS_GameManagerClient>.Instance.IsPaused = pauseShowing;
	}

	private void SetPitch(float pitch) {
		// Sets the "PausedPitch" parameter on the mixer of each pausing group.
		foreach (UnityEngine.Audio.AudioMixerGroup group in SoundMixerContainer.Instance().Pausing)
			group.audioMixer.SetFloat("PausedPitch", pitch);
	}

}
