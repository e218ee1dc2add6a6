/*
 * Moves the menu camera smoothly onto another camera's position and rotation. TransitionTo builds
 * ease-in-out curves over Time.time from the current pose to the target's pose, and Update samples
 * them every frame until endTime.
 */
using UnityEngine;

public class ZS_MainMenuCameraController : ZS_MonoBehaviour
{
	/// <summary>
	/// A duration in seconds, not a speed: a value of 1 set at Time.time 10 gives an endTime of 11.
	/// </summary>
	[SerializeField] private float transitionSpeed = 1.0f;
	
	private AnimationCurveVector3 movementCurve;
	private AnimationCurveVector3 rotationCurve;

	private bool transitioning;
	private float endTime;

	protected void Update()
	{
		if (transitioning)
		{
			if (Time.time >= endTime)
			{
				// The pose is still sampled and applied on this last frame, at a time at or past
				// endTime.
				transitioning = false;
			}

			ZS_Vector3 newPosition = movementCurve.Evaluate(Time.time);
			ZS_Vector3 newRotation = rotationCurve.Evaluate(Time.time);

			Transform tr = transform;
			tr.position = newPosition;
			tr.eulerAngles = newRotation;
		}
	}

	public void TransitionTo(Camera targetCamera)
	{
		endTime = Time.time + transitionSpeed;
		movementCurve = AnimationCurveVector3.EaseInOut(Time.time, transform.position, endTime, targetCamera.transform.position);
		rotationCurve = AnimationCurveVector3.EaseInOut(Time.time, transform.eulerAngles, endTime, targetCamera.transform.eulerAngles);

		transitioning = true;
	}
}
