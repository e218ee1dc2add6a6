/*
 * Puts the assigned controller on the assigned Animator once, at Awake, so the Animator plays from
 * that controller.
 */
using UnityEngine;

public class ZS_AssignRuntimeAnimatorController : MonoBehaviour
{
	public Animator animator;

	public RuntimeAnimatorController runtimeAnimator;

	protected void Awake()
	{
		animator.runtimeAnimatorController = runtimeAnimator;
	}
}
