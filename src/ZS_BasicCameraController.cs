/*
 * Orbits a camera rig around a target by driving a chain of transforms: a yaw pivot, a pitch
 * pivot, a distance arm whose local z sets how far back the camera sits, and an offset pivot
 * placed near the target. Callers change the serialized CameraState through the Add, Set and
 * Change methods. Nothing reaches the transforms until LateUpdate calls UpdateAngles, which clamps
 * the state against CameraProperties and writes it out. OnValidate runs the same path in the
 * editor, so inspector edits show at once. LockCamera and UnlockCamera hand cameraParent to a
 * shared camera-lock object and switch this rig on or off.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// This class handles rotating a camera around some specified target.
/// </summary>
public class ZS_BasicCameraController : ZS_MonoBehaviour
{
	/// <summary>
	/// Limits and speeds that UpdateAngles clamps the state against; SetCameraProperties swaps the
	/// whole object.
	/// </summary>
	[Serializable]
	public class CameraProperties
	{
		/// <summary>
		/// Chooses whether UpdateAngles reads and writes the pivot rotations in local space or in
		/// world space.
		/// </summary>
		public enum LockingState
		{
			Local,
			Global,
		}
		public float cameraRotationX;
		public float cameraRotationXMin;
		public float cameraRotationXMax;
		public float cameraRotationY;
		public float cameraRotationYMin;
		public float cameraRotationYMax;
		/// <summary>
		/// Written into this object's own local y rotation every LateUpdate, so it turns the whole
		/// rig separately from currentHorizontalAngle.
		/// </summary>
		public float cameraAbsoluteRotationY;
		public LockingState angleLocking;

		/// <summary>
		/// Pitch range in degrees for currentVerticalAngle; OnValidate lowers the minimum to the
		/// maximum if the minimum is set higher.
		/// </summary>
		public float minVerticalAngle = 45f;
		public float maxVerticalAngle = 75f;

		public float verticalRotateSpeed = 1f;
		public float horizontalRotateSpeed = 1f;

		public float minDistance = 4f;
		public float maxDistance = 10f;
		public float distanceSpeed = 1f;

		/// <summary>
		/// Scale that SetTargetOffset applies when stayWithinLimit is true, so an input of length 1
		/// puts the offset pivot this far from the target.
		/// </summary>
		public float maxCameraOffset = 2f;
	}
	/// <summary>
	/// Mutable per-frame values; they may leave their ranges between frames because clamping only
	/// happens inside UpdateAngles.
	/// </summary>
	[Serializable]
	public struct CameraState
	{

		public float currentVerticalAngle;
		public float currentHorizontalAngle;
		public float currentDistance;

		/// <summary>
		/// Offset angles applied to cameraParent: X becomes its yaw and Y its negated pitch.
		/// </summary>
		public float cameraRotationX;
		public float cameraRotationY;
		
	}

	ZS_Vector2 targetOffset = ZS_Vector2.zero;
	/// <summary>
	/// True for offsets relative to the target, set by SetTargetOffset; false for an absolute
	/// position, set by SetTargetOffsetWorld.
	/// </summary>
	bool targetOffsetIsLocal = true;

	[SerializeField]
	private Transform transformHorizontal;
	[SerializeField]
	private Transform transformVertical;
	[SerializeField]
	private Transform transformDistance;
	[SerializeField]
	private Transform transformOffset;

	// only here for rotating, does not follow our target's x-axis and y-axis rotations
	[SerializeField]
	private Transform cameraParent;
	public Transform CameraParent => cameraParent;

	private PlayerCameraObject cameraObject;

	[SerializeField]
	private Transform targetTransform;

	[SerializeField]
	private CameraProperties currentCameraProperties = new CameraProperties();
	[SerializeField]
	private CameraState currentCameraState;

	/// <summary>
	/// Read from the distance arm, so it includes pitch; right comes from the yaw pivot only, and
	/// up from cameraParent.
	/// </summary>
	public ZS_Vector3 forward => transformDistance.forward;
	
	public ZS_Vector3 right => transformHorizontal.right;
	
	public ZS_Vector3 up => cameraParent.up;
	
	public Transform TargetTransform { get => targetTransform; set => targetTransform = value; }
	
	public ZS_Vector2 TargetOffset => targetOffset;
	
	public float CameraAbsoluteRotationDegreeY => currentCameraProperties.cameraAbsoluteRotationY;
	
	/// <summary>
	/// CameraState is a struct, so the getter returns a copy; edits to that copy have no effect
	/// until they are assigned back through the setter.
	/// </summary>
	public CameraState CurrentCameraState { get => currentCameraState; set => currentCameraState = value; }

	protected virtual void Awake()
	{
	}
	protected override void OnValidate()
	{
		base.OnValidate();

		// UpdateAngles dereferences these transforms, so the corrections and the refresh only run
		// once they are assigned.
		if (transformHorizontal != null && transformVertical != null && transformDistance != null)
		{
			if (currentCameraProperties.minVerticalAngle > currentCameraProperties.maxVerticalAngle)
			{
				Debug.LogError($"{nameof(currentCameraProperties.minVerticalAngle)} is bigger than {nameof(currentCameraProperties.maxVerticalAngle)}, not allowed");
				// Example: minVerticalAngle 80 with maxVerticalAngle 75 becomes 75 and 75, which
				// pins the pitch at 75.
				currentCameraProperties.minVerticalAngle = currentCameraProperties.maxVerticalAngle;
			}
			if (currentCameraProperties.minDistance > currentCameraProperties.maxDistance)
			{
				Debug.LogError($"{nameof(currentCameraProperties.minDistance)} is bigger than {nameof(currentCameraProperties.maxDistance)}, not allowed");
				currentCameraProperties.minDistance = currentCameraProperties.maxDistance;
			}
			if (currentCameraProperties.cameraRotationXMin > currentCameraProperties.cameraRotationXMax)
			{
				Debug.LogError($"{nameof(currentCameraProperties.cameraRotationXMin)} is bigger than {nameof(currentCameraProperties.cameraRotationXMax)}, not allowed");
				currentCameraProperties.cameraRotationXMin = currentCameraProperties.cameraRotationXMax;
			}
			if (currentCameraProperties.cameraRotationYMin > currentCameraProperties.cameraRotationYMax)
			{
				Debug.LogError($"{nameof(currentCameraProperties.cameraRotationYMin)} is bigger than {nameof(currentCameraProperties.cameraRotationYMax)}, not allowed");
				currentCameraProperties.cameraRotationYMin = currentCameraProperties.cameraRotationYMax;
			}

			UpdateAngles();
		}
	}

	/// <summary>
	/// In LateUpdate so that the camera gets optimal position regarding the target's final position
	/// </summary>
	protected void LateUpdate()
	{
		Transform t = transform;

		// The absolute Y rotation is applied before UpdateAngles, so in Global mode the pivots
		// read their world angles under the new root rotation.
		Vector3 angle = t.localEulerAngles;
		angle.y = currentCameraProperties.cameraAbsoluteRotationY;
		t.localEulerAngles = angle;

		UpdateAngles();

		if (targetTransform)
		{
			// Follows the target's position only, not its rotation.
			transform.position = targetTransform.position;

			//calculate then move the offset pivot to look at this option
			if (targetOffsetIsLocal)
			{
				// XZY(0f) turns the 2D offset into a point, which is added to the target position
				// here; in world mode that point is used as the position itself.
				transformOffset.position = targetTransform.position + targetOffset.XZY(0f);
			}
			else
			{
				transformOffset.position = targetOffset.XZY(0f);
			}
		}
	}

	/// <summary>
	/// The lock object is fetched from the ZS_PlayerCamera singleton on first use and reused after
	/// that; the rig is then detached from its parent and activated.
	/// </summary>
	public void LockCamera(float transitionSpeed = PlayerCameraObject.kDefaultTransitionSpeed)
	{
		if (cameraObject == null)
		{
			cameraObject = SingletonBase<ZS_PlayerCamera>.Instance.GetCameraLock;
		}
		
		cameraObject.LockCamera(cameraParent, transitionSpeed);

		transform.SetParent(null);
		gameObject.SetActive(true);
	}
	public void UnlockCamera()
	{
		// Does nothing if LockCamera was never called, since the lock object is only fetched
		// there.
		if (cameraObject != null)
		{
			if (cameraObject.IsLocked)
			{
				cameraObject.UnlockCamera(false);
			}
			
			if (transform != null)
			{
				transform.SetParent(null);
				gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Values set here and in the methods below are not clamped until the next UpdateAngles.
	/// </summary>
	public void SetCameraAngleOffset(float x, float y)
	{
		currentCameraState.cameraRotationX = x;
		currentCameraState.cameraRotationY = y;
	}
	public void AddCameraAngleOffset(float x, float y)
	{
		currentCameraState.cameraRotationX += x;
		currentCameraState.cameraRotationY += y;
	}
	
	public void AddAngles(float horizontal, float vertical)
	{
		currentCameraState.currentHorizontalAngle += horizontal;
		currentCameraState.currentVerticalAngle += vertical;
	}

	/// <summary>
	/// With stayWithinLimit the input counts as a fraction of maxCameraOffset: (3,4) is normalized
	/// to (0.6,0.8) and scaled by 2 to (1.2,1.6), while (0.5,0) becomes (1,0). Without it the
	/// offset is used as given.
	/// </summary>
	public virtual void SetTargetOffset(ZS_Vector2 offset, bool stayWithinLimit = true)
	{
		targetOffsetIsLocal = true;

		if (stayWithinLimit)
		{
			if (offset.magnitude > 1f)
			{
				offset.Normalize();
			}

			targetOffset = offset * currentCameraProperties.maxCameraOffset;
		}
		else
		{
			targetOffset = offset;
		}
	}
	public virtual void SetTargetOffsetWorld(ZS_Vector2 offset)
	{
		targetOffsetIsLocal = false;
		targetOffset = offset;
		
	}

	/// <summary>
	/// Parameters come vertical first, but AddAngles takes horizontal first, so the call swaps
	/// them.
	/// </summary>
	public void ChangeAngle(float vertical, float horizontal, float distance)
	{
		AddAngles(horizontal, vertical);
		ChangeDistance(distance);
	}
	public void ChangeDistance(float distance)
	{
		currentCameraState.currentDistance += distance;
	}
	
	/// <summary>
	/// The horizontal angle is not clamped, so yaw can keep turning past 360.
	/// </summary>
	private void ClampAngles()
	{
		currentCameraState.currentVerticalAngle = Mathf.Clamp(currentCameraState.currentVerticalAngle, currentCameraProperties.minVerticalAngle, currentCameraProperties.maxVerticalAngle);
		currentCameraState.currentDistance = Mathf.Clamp(currentCameraState.currentDistance, currentCameraProperties.minDistance, currentCameraProperties.maxDistance);

		currentCameraState.cameraRotationX = Mathf.Clamp(currentCameraState.cameraRotationX, currentCameraProperties.cameraRotationXMin, currentCameraProperties.cameraRotationXMax);
		currentCameraState.cameraRotationY = Mathf.Clamp(currentCameraState.cameraRotationY, currentCameraProperties.cameraRotationYMin, currentCameraProperties.cameraRotationYMax);
	}

	public void SetCameraProperties(CameraProperties props)
	{
		currentCameraProperties = props;
	}
	
	/// <summary>
	/// Clamps the state, sets the yaw and pitch pivots and the arm length, then gives cameraParent
	/// yaw cameraRotationX, pitch minus cameraRotationY and zero roll.
	/// </summary>
	private void UpdateAngles()
	{
		//clamp angles
		ClampAngles();

		//set angles
		ZS_Vector3 verticalRotation, horizontalRotation;

		// Reading the current rotation first keeps the axes that are not overwritten: the yaw
		// pivot's x and z, and the pitch pivot's y and z.
		switch (currentCameraProperties.angleLocking)
		{
			case CameraProperties.LockingState.Local:
				horizontalRotation = transformHorizontal.localEulerAngles;
				verticalRotation = transformVertical.localEulerAngles;
				break;
			case CameraProperties.LockingState.Global:
				horizontalRotation = transformHorizontal.eulerAngles;
				verticalRotation = transformVertical.eulerAngles;
				break;
			default:
				// A LockingState with no case here throws on every call, so a new enum member
				// needs handling in both switches.
				throw new NotImplementedException(currentCameraProperties.angleLocking.ToString());
		}

		horizontalRotation.y = currentCameraState.currentHorizontalAngle;
		verticalRotation.x = currentCameraState.currentVerticalAngle;

		switch (currentCameraProperties.angleLocking)
		{
			case CameraProperties.LockingState.Local:
				transformHorizontal.localEulerAngles = horizontalRotation;
				transformVertical.localEulerAngles = verticalRotation;
				break;
			case CameraProperties.LockingState.Global:
				transformHorizontal.eulerAngles = horizontalRotation;
				transformVertical.eulerAngles = verticalRotation;
				break;
			default:
				throw new NotImplementedException(currentCameraProperties.angleLocking.ToString());
		}

		{
			ZS_Vector3 pos = transformDistance.localPosition;
			// Negative so the camera sits behind the pitch pivot along its local -z; a distance of
			// 6 gives local z of -6.
			pos.z = -currentCameraState.currentDistance;
			transformDistance.localPosition = pos;
		}
		

		//offset as well
		cameraParent.transform.localEulerAngles = new Vector3(-currentCameraState.cameraRotationY, currentCameraState.cameraRotationX, 0f);
	}

	public Transform GetCameraTransform()
	{
		// Returns the distance arm, the same transform that forward is read from.
		return transformDistance.transform;
	}
}
