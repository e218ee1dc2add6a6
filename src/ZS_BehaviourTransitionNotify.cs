/*
 * Sends the configured event name to every ZS_IOnBehaviourEnter component on the Animator's object
 * when a state is entered, and to every ZS_IOnBehaviourExit component when it is exited. Enter and
 * exit keep separate caches of the Animator and its components, refreshed only when the calling
 * Animator changes. Components added later to the same Animator are therefore not seen.
 */
using UnityEngine;

public class ZS_BehaviourTransitionNotify : StateMachineBehaviour
{
	[SerializeField]
	private string eventName = "";

	private Animator cachedAnimatorEnter = null;
	private ZS_IOnBehaviourEnter[] cachedComponentsEnter = null;

	private Animator cachedAnimatorExit = null;
	private ZS_IOnBehaviourExit[] cachedComponentsExit = null;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if(cachedAnimatorEnter != animator) {
			cachedAnimatorEnter = animator;
			cachedComponentsEnter = animator.GetComponents<ZS_IOnBehaviourEnter>();
		}

		foreach(var component in cachedComponentsEnter) {
			component.OnBehaviourEnter(eventName);
		}
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if(cachedAnimatorExit != animator) {
			cachedAnimatorExit = animator;
			cachedComponentsExit = animator.GetComponents<ZS_IOnBehaviourExit>();
		}

		foreach(var component in cachedComponentsExit) {
			component.OnBehaviourExit(eventName);
		}
	}
}
