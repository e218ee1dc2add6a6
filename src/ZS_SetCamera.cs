/*
 * Locks the player camera onto this object while it is enabled and unlocks it when disabled, but
 * only if this lock is still the top one.
 */
using UnityEngine;

public class ZS_SetCamera : ZS_MonoBehaviour
{
	private PlayerCameraObject playerCamera;

	protected void Awake()
	{
		// Awake runs before OnEnable, so the lock object exists before the first LockCamera call.
		playerCamera = SingletonBase<ZS_PlayerCamera>.Instance.GetCameraLock;
	}

	protected void OnEnable()
	{
		playerCamera.LockCamera(base.transform);
	}

	protected void OnDisable()
	{
		if (playerCamera.IsLockedByMe())
		{
			playerCamera.UnlockCamera();
		}
	}
}
