/*
 * Receives animator callbacks for a zombie and passes each behaviour enter or exit state name to
 * its registered listeners through a pooled helper. On the first die event it turns gravity off,
 * waits initialWait, then lowers the body at sinkingSpeed each LateUpdate, and after
 * sinkingDuration tells the controller that death has finished.
 */
using UnityEngine;

public class ZS_ZombieAnimatorReceiver : ZS_AnimationCharacterReceiver, ZS_IOnBehaviourEnter, ZS_IOnBehaviourExit
{
	[SerializeField]
	private ZS_ZombieController zombieController;

	[SerializeField]
	private float sinkingDuration = 2.5f;
	[SerializeField]
	private float sinkingSpeed = 0.5f;
	[SerializeField]
	private float initialWait = 5f;

	private bool dead;
	private bool isSinking;

	public CallbackSystem<ZS_IOnBehaviourEnter> EnterBehaviourCallbacks;
	public CallbackSystem<ZS_IOnBehaviourExit> ExitBehaviourCallbacks;

	protected void LateUpdate()
	{
		if (dead && isSinking)
		{
			var translateVector = new ZS_Vector3(0.0f, sinkingSpeed, 0.0f);
			translateVector *= Time.deltaTime;

			transform.position -= translateVector;
		}
	}

	public void OnBehaviourEnter(string state)
	{
		// ShouldCall is checked first, so no pooled helper is taken when no listener needs
		// calling.
		if (EnterBehaviourCallbacks.ShouldCall())
		{
			var info = ObjectPoolingSystem.GetInstance<ZS_IOnBehaviourEnterHelper>();
			info.Update(state);
			EnterBehaviourCallbacks.Call(info);
			info.Release();
		}
	}

	public void OnBehaviourExit(string state)
	{
		if (ExitBehaviourCallbacks.ShouldCall())
		{
			var info = ObjectPoolingSystem.GetInstance<ZS_IOnBehaviourExitHelper>();
			info.Update(state);
			ExitBehaviourCallbacks.Call(info);
			info.Release();
		}
	}

	[System.Obsolete]
	private void DoDamage()
	{
		zombieController.DoDamage();
	}

	private void FinishDeath()
	{
		zombieController.FinishedDeath();
	}

	private void StartSinking()
	{
		isSinking = true;

		Invoke("FinishDeath", sinkingDuration);
	}

	private void AnimatorEvent_OnDie()
	{
		// The dead flag makes repeated die events start only one sinking sequence.
		if (!dead)
		{
			dead = true;

			zombieController.CharacterController.GravityEnabled = false;

			// With the defaults the body waits 5 s, then sinks at 0.5 units per second for 2.5 s,
			// about 1.25 units, and FinishDeath runs roughly 7.5 s after the die event.
			Invoke("StartSinking", initialWait);
		}
	}
}
