/*
 * Holds the player camera's camera, audio listener and transition curves, and makes the lock
 * objects through which other components move the camera root. Each lock object keeps this
 * transform as the original parent the camera returns to. When enabled with no locks, the camera
 * root is hidden; when disabled, every lock is removed with force so the camera is not moved back.
 */
using UnityEngine;

public class ZS_PlayerCamera : Singleton<ZS_PlayerCamera>
{
	[SerializeField]
	private Transform cameraRoot;

	[SerializeField]
	private Camera localCamera;

	[SerializeField]
	private AudioListener audioListener;

	[SerializeField]
	private AnimationCurve translationCurve;

	[SerializeField]
	private AnimationCurve angleCurve;

	public AnimationCurve TranslationCurve
	{
		get
		{
			return translationCurve;
		}
	}

	public AnimationCurve AngleCurve
	{
		get
		{
			return angleCurve;
		}
	}

	public static Camera TargetCamera
	{
		get
		{
			return SingletonBase<ZS_PlayerCamera>.Instance.localCamera;
		}
	}

	public PlayerCameraObject GetCameraLock
	{
		get
		{
			// Every read makes a new lock object, so a caller must keep the one it gets to unlock
			// it later.
			return new PlayerCameraObject(this, cameraRoot, base.transform);
		}
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (PlayerCameraObject.StackCount == 0)
		{
			cameraRoot.gameObject.SetActive(value: false);
		}
		ResetAudioListener();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		while (PlayerCameraObject.sStack.Count > 0)
		{
			// Each call removes one entry, so the loop ends once the stack is empty.
			PlayerCameraObject.sStack[0].Value.UnlockCamera(force: true);
		}
	}

	public void SetAudioListenerTo(Transform transform)
	{
		// worldPositionStays false keeps the listener's local offset, so it sits at the same place
		// relative to the new parent.
		audioListener.transform.SetParent(transform, worldPositionStays: false);
	}

	public void ResetAudioListener()
	{
		audioListener.transform.SetParent(localCamera.transform, worldPositionStays: false);
	}
}
