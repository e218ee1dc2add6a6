/*
 * Passes animation-driven movement to the ZS_CharacterControl found in the parents, taken either
 * from the Animator's root motion or from a forward speed read from animator parameters. The
 * shared base only lets callers switch the component on or off.
 */
using UnityEngine;

public class ZS_PassRootMotion : ZS_MonoBehaviour
{
	public void ShouldEnable(bool shouldEnable)
	{
		enabled = shouldEnable;
	}
}


public class ZS_PassRootMotionToTarget : ZS_PassRootMotion
{
	private ZS_CharacterControl target;
	private Animator animator;

	protected void Awake()
	{
		GetComponentInParent(ref target);

		animator = GetComponent<Animator>();
	}

	private void OnAnimatorMove()
	{
        Vector3 deltaPosition = animator.deltaPosition;
		// Only horizontal movement is passed on; the vertical part of the root motion is dropped.
		target.MovePlayerAboslute(new ZS_Vector2(deltaPosition.x, deltaPosition.z));
	}
}


public class ZS_PassRootMotionToTargetFromAnimator : ZS_PassRootMotion
{
	private ZS_CharacterControl target;

	private AnimatorEvents animator;

	protected void Awake()
	{
		GetComponentInParent(ref target);

		animator = GetComponent<AnimatorEvents>();
	}

	protected void OnAnimatorMove()
	{
		float speedMultiplier = animator.GetFloat(ref ZS_ZombieController.kAnimatorSpeedMultiplier);

		float deltaTime;
		// The time step follows the animator's update mode, so the distance per callback matches
		// how often the callback runs.
		switch (animator.updateMode)
		{
			case AnimatorUpdateMode.Normal:
			{
				deltaTime = Time.deltaTime;
				break;
			}

			case AnimatorUpdateMode.Fixed:
			{
				deltaTime = Time.fixedDeltaTime;
				break;
			}

			case AnimatorUpdateMode.UnscaledTime:
			{
				deltaTime = Time.unscaledDeltaTime;
				break;
			}

			default:
			{
				throw new System.NotImplementedException(animator.updateMode.ToString());
			}
		}

		float movementSpeed = animator.GetFloat(ref kValueId);
		Vector3 fw = transform.forward;

		ZS_Vector2 deltaPosition = new ZS_Vector2(fw.x, fw.z);
		// Step length is speed × time step × playback speed × multiplier; for example, speed 2,
		// step 0.02, playback 1 and multiplier 1.5 move 0.06 along the forward direction's x and
		// z.
		deltaPosition *= movementSpeed * deltaTime * animator.speed * speedMultiplier;

		target.MovePlayerAboslute(deltaPosition);
	}

	private static AnimatorVariable kValueId = "AnimationWalkingSpeed";
}
