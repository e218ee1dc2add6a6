/*
 * Forwards the entry and exit of an Animator sub-state machine to the AnimatorEvents component on
 * the Animator's object, as an "OnEvent" call that carries the configured event name. Awake works
 * out once whether each name is non-empty. UpdateLocal looks the component up again only when a
 * different Animator calls in.
 */
using UnityEngine;

public class ZS_AnimatorNotifier : StateMachineBehaviour
{
	/// <summary>
	/// A single AnimationEvent is shared by every notifier and overwritten before each call, so its
	/// fields only ever hold the latest event.
	/// </summary>
	private static readonly AnimationEvent sAnimationEvent = new AnimationEvent();

	[SerializeField]
	private string eventEnter;
	private bool enterValid = false;

	[SerializeField]
	private string eventExit;
	private bool exitValid = false;

	private AnimatorEvents animatorEvents;
	private Animator animator;

	protected void Awake() {
		enterValid = eventEnter != "";
		exitValid = eventExit != "";
	}

	override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
		if(enterValid) {
			UpdateLocal(animator);
			if(animatorEvents != null) {
				sAnimationEvent.functionName = "OnEvent";
				sAnimationEvent.stringParameter = eventEnter;
				animatorEvents.OnEvent(sAnimationEvent);
			}
		}
	}

	override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
		if(exitValid) {
			UpdateLocal(animator);
			if(animatorEvents != null) {
				sAnimationEvent.functionName = "OnEvent";
				sAnimationEvent.stringParameter = eventExit;
				animatorEvents.OnEvent(sAnimationEvent);
			}
		}
	}

	private void UpdateLocal(Animator animator) {
		if(this.animator != animator) {
			animatorEvents = animator.GetComponent<AnimatorEvents>();
			this.animator = animator;
		}
	}
}
