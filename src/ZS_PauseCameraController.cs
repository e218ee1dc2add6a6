/*
 * Runs a pause screen camera that follows the terrain and turns around a centre point.
 * Activate(true) shows the rotating object and locks the player camera onto cameraParent;
 * Activate(false) hides it and unlocks. While active, Update sets this object's height to the
 * smoothed terrain height at its x and z and turns horizontalRotation about its local y axis by
 * rotationSpeed degrees per second.
 */
using UnityEngine;

public class ZS_PauseCameraController : Singleton<ZS_PauseCameraController>
{
	[SerializeField]
	private Transform horizontalRotation;

	[SerializeField]
	private Transform cameraParent;

	[SerializeField]
	private float rotationSpeed;

	private PlayerCameraObject cameraObject;

	private bool isActive;

	protected void Start()
	{
		// A new lock object is made for this controller, so its entry in the camera stack is its
		// own.
		cameraObject = SingletonBase<ZS_PlayerCamera>.Instance.GetCameraLock;
		horizontalRotation.gameObject.SetActive(value: false);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (cameraObject != null && cameraObject.IsLocked)
		{
			// Checking IsLocked first avoids the logged exception from unlocking an object that
			// holds no lock.
			cameraObject.UnlockCamera();
		}
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected void Update()
	{
		if (!isActive)
		{
			return;
		}
		ZS_HeightInformation instance = SingletonBase<ZS_HeightInformation>.Instance;
		if (instance != null)
		{
			Transform transform = base.transform;
			Vector3 position = transform.position;
			float terrainHeightSmooth = instance.GetTerrainHeightSmooth(position.x, position.z);
			if (position.y != terrainHeightSmooth)
			{
				position.y = terrainHeightSmooth;
				transform.position = position;
			}
		}
		Vector3 localEulerAngles = horizontalRotation.localEulerAngles;
		localEulerAngles.y += Time.deltaTime * rotationSpeed;
		horizontalRotation.localEulerAngles = localEulerAngles;
	}

	public void Activate(bool activate)
	{
		isActive = activate;
		horizontalRotation.gameObject.SetActive(activate);
		if (activate)
		{
			cameraObject.LockCamera(cameraParent);
		}
		else
		{
			cameraObject.UnlockCamera();
		}
	}
}
