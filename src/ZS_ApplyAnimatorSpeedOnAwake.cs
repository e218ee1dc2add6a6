/*
 * Sets the Animator on this object to the configured playback speed once, when the object awakes.
 */
using UnityEngine;

public class ZS_ApplyAnimatorSpeedOnAwake : MonoBehaviour
{
	[SerializeField]
	private float animatorSpeed = 1f;

	private Animator animator;

	protected void Awake()
	{
		animator = GetComponent<Animator>();
		animator.speed = animatorSpeed;
	}
}
