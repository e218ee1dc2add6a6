/*
 * Runs a free camera. OnEnter hides the player UI, shows and locks the camera controller, hides
 * the cursor and turns on god mode. OnExit undoes the camera, cursor and god-mode steps and
 * restores the time scale. ActivateStopTime saves and restores Time.timeScale, but only in offline
 * play.
 */
using UnityEngine;

public class ZS_NewInputSystemRequesterFreeCam : ZS_NewInputSystemRequester {
	/// <summary>
	/// Time scale saved before a stop; restored on resume, 1 until the first stop.
	/// </summary>
	private float lastTimeScale = 1f;
	private bool isFreecamActive;
	private bool isPaused;

	[SerializeField]
	private ZS_Vector3 movementSpeed = ZS_Vector3.one;
	[SerializeField]
	private ZS_Vector3 sprintMovementSpeed = ZS_Vector3.one;
	[SerializeField]
	private ZS_Vector2 rotateSpeed = ZS_Vector2.one;
	[SerializeField]
	private ZS_BasicCameraController cameraController;

	public override bool IsRequesterActive
	{
		get
		{
			return isFreecamActive;
		}
	}

	protected void Awake() {
		// The camera stays hidden until OnEnter shows it.
		cameraController.gameObject.SetActive(false);
	}

	protected override void OnValidate()
	{
		base.OnValidate();
		
	}

	public override void OnEnter()
	{
		// The null-conditional chain hides the player UI only when the server manager, current
		// player and its UI all exist.
		SingletonBase<ZS_ServerManagment>.Instance?.GetCurrentPlayer(false)?.playerUI?.Activate(false);
		
		base.OnEnter();

		cameraController.gameObject.SetActive(true);
		cameraController.LockCamera(.25f);

		InputWrapper.CursorVisible = false;
		ZS_PlayerControl playerControl = GetPlayerControl;
		if (playerControl != null) {
			playerControl.Health.GodMode = true;
		}
	}

	public override void OnExit()
	{
		base.OnExit();

		cameraController.UnlockCamera();
		cameraController.gameObject.SetActive(false);

		ZS_PlayerControl playerControl = GetPlayerControl;
		if (playerControl != null) {
			playerControl.Health.GodMode = false;
		}

		// Resumes time if a stop is active; otherwise the isPaused guard makes this a no-op.
		ActivateStopTime(false);
	}

	public override long UpdateRequester(ZS_NewInputSystemContainer container)
	{
		long bitmask = base.UpdateRequester(container);

		return bitmask;
	}

	private void ActivateStopTime(bool stopTime) {
		// In online sessions time is never stopped or restored.
		if (PlatformIntegrationBase.Matchmaking.IsOnline)
			return;
		
		// Repeating the same request returns early, so a second stop cannot overwrite
		// lastTimeScale with 0. Example: with timeScale 0.5, stopping saves 0.5 and sets 0, and
		// resuming sets 0.5 again.
		if (isPaused == stopTime)
			return;

		isPaused = stopTime;
		if (isPaused) {
			lastTimeScale = Time.timeScale;
			Time.timeScale = 0;
		}
		else {
			Time.timeScale = lastTimeScale;
		}
	}

}
