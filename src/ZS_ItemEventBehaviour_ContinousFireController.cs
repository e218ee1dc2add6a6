/*
 * Drives a continuously firing weapon's audio, barrel flash and spinning part through a four-state
 * machine: not playing, start, mid loop and end tail. Fire start and end events ask SwitchStates
 * for a transition, and it hands off to a SwitchFrom_ method chosen by the current state. An
 * accepted transition plays the matching clip and can schedule the next state with a coroutine
 * timed to the clip's remaining length. Update scales the rotation speed from the state and the
 * audio position, and firing is unblocked only while the mid loop is requested.
 */
using System;
using System.Collections;
using UnityEngine;
[DisallowMultipleComponent]
public class ZS_ItemEventBehaviour_ContinousFireController : ZS_ItemEventBehaviour_FireState
{
	[Serializable]
	private enum SoundState
	{
		NotPlaying,
		PlayingStart,
		PlayingMid,
		PlayingEnd
	}

	[Serializable]
	private struct SoundComponent
	{
		public AudioClip startClip;

		public AudioClip midClip;

		public AudioClip tailClip;
	}

	[Serializable]
	private struct FlashComponent
	{
		public ZS_PooledParticleSystem flashPrefab;

		[ReadOnly]
		public ZS_PooledParticleSystem activeFlash;
	}

	[Serializable]
	private struct RotateComponent
	{
		public Transform rotateTransform;

		public ZS_Vector3.Component rotateComponent;

		public float rotateSpeed;
	}

	[SerializeField]
	private SoundComponent soundComponent;

	[SerializeField]
	private FlashComponent flashComponent;

	[SerializeField]
	private RotateComponent rotateComponent;

	/// <summary>
	/// Handle of the one pending delayed transition; null when none is scheduled.
	/// </summary>
	private Coroutine transitioningCorouting;

	[SerializeField]
	private bool logTransitions;

	[SerializeField]
	private AudioSource audioSource;

	private SoundState currentState;

	protected override void Awake()
	{
		base.Awake();
		ListenForEvents("Fire_FireStart", OnEvent_fireStarted);
		ListenForEvents("Fire_FireEnd", OnEvent_fireEnd);
	}

	public override void OnEquipped()
	{
		base.OnEquipped();
		Stop();
	}

	public override void OnUnequip()
	{
		base.OnUnequip();
		currentState = SoundState.NotPlaying;
		Stop();
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected void Update()
	{
		if (rotateComponent.rotateTransform != null)
		{
			// Rotation factor from 0 to 1 that rises with the start clip's progress, holds at 1
			// during the loop and falls with the tail. Example: 0.5 s into a 2 s start clip gives
			// 0.25, a quarter of rotateSpeed.
			float num = 0f;
			switch (currentState)
			{
			case SoundState.NotPlaying:
				num = 0f;
				break;
			case SoundState.PlayingStart:
				num = audioSource.time / audioSource.clip.length;
				break;
			case SoundState.PlayingMid:
				num = 1f;
				break;
			case SoundState.PlayingEnd:
				num = 1f - audioSource.time / audioSource.clip.length;
				break;
			default:
				throw new NotImplementedException(currentState.ToString());
			}
			if (num > 0f)
			{
				ZS_Vector3 vector = (ZS_Vector3)rotateComponent.rotateTransform.localEulerAngles;
				// localEulerAngles is in degrees, so rotateSpeed is degrees per second on the
				// chosen axis, scaled by the factor and frame time.
				vector = vector.AddComponent(rotateComponent.rotateComponent, num * rotateComponent.rotateSpeed * Time.deltaTime);
				rotateComponent.rotateTransform.localEulerAngles = (Vector3)vector;
			}
		}
	}

	private void OnEvent_fireStarted()
	{
		currentState = SwitchStates(currentState, SoundState.PlayingStart);
	}

	private void OnEvent_fireEnd()
	{
		currentState = SwitchStates(currentState, SoundState.PlayingEnd);
	}

	private IEnumerator SwitchStatesInFutureImp(float delayTime, SoundState soundState)
	{
		yield return new WaitForSeconds(delayTime);
		// The handle is cleared before switching so that a transition scheduled inside
		// SwitchStates is not stopped as if it were this finished coroutine.
		transitioningCorouting = null;
		currentState = SwitchStates(currentState, soundState);
	}

	private void SwitchStatesInFuture(float delayTime, SoundState soundState)
	{
		if (transitioningCorouting != null)
		{
			StopCoroutine(transitioningCorouting);
		}
		transitioningCorouting = StartCoroutine(SwitchStatesInFutureImp(delayTime, soundState));
	}

	private void Stop()
	{
		// Blocks firing, cancels any pending transition and clears the clip, so
		// SwitchFrom_PlayingEnd then reads its progress as 0.
		weapon.IsFiringBlocked = true;
		if (transitioningCorouting != null)
		{
			StopCoroutine(transitioningCorouting);
			transitioningCorouting = null;
		}
		audioSource.Stop();
		audioSource.clip = null;
		KillFlash();
	}

	private void KillFlash()
	{
		if ((bool)flashComponent.activeFlash)
		{
			// The reference is dropped after SetLife(1f), so further calls do nothing until a new
			// flash is spawned.
			flashComponent.activeFlash.SetLife(1f);
			flashComponent.activeFlash = null;
		}
	}

	private void PlayAudio(AudioClip clip, bool loop, float startingTime)
	{
		audioSource.Stop();
		audioSource.clip = clip;
		audioSource.loop = loop;
		// A start time at or past the clip's end is set just under its length, so the position
		// stays inside the clip.
		if (clip.length > startingTime)
		{
			audioSource.clip = clip;
			audioSource.loop = loop;
			audioSource.time = startingTime;
		}
		else
		{
			audioSource.time = audioSource.clip.length - 1E-07f;
		}
		audioSource.Play();
	}

	private bool SwitchFrom_NotPlaying(SoundState nextState)
	{
		if (nextState == SoundState.PlayingStart)
		{
			PlayAudio(soundComponent.startClip, loop: false, 0f);
			SwitchStatesInFuture(soundComponent.startClip.length, SoundState.PlayingMid);
		}
		else
		{
			return false;
		}
		return true;
	}

	private bool SwitchFrom_PlayingStart(SoundState nextState)
	{
		switch (nextState)
		{
		case SoundState.PlayingMid:
			PlayAudio(soundComponent.midClip, loop: true, 0f);
			// The flash is spawned only on entering the loop, parented to the barrel with zeroed
			// local position and rotation.
			flashComponent.activeFlash = ZS_GlobalPoolingSystem.SpawnPrefab(flashComponent.flashPrefab, weapon.GunBarrelConstraintTransform, true);
			flashComponent.activeFlash.transform.localPosition = Vector3.zero;
			flashComponent.activeFlash.transform.localRotation = Quaternion.identity;
			break;
		case SoundState.PlayingEnd:
		{
			// The tail starts at the point that mirrors the start clip's progress, so the
			// spin-down carries on from the current speed. Example: 1.2 s into a 2 s start clip
			// gives 0.6, so a 3 s tail starts at 1.2 s, NotPlaying is due 1.8 s later and Update's
			// factor stays 0.6.
			float time = audioSource.time;
			float num = time / audioSource.clip.length;
			PlayAudio(soundComponent.tailClip, loop: false, soundComponent.tailClip.length * (1f - num));
			SwitchStatesInFuture(soundComponent.tailClip.length - audioSource.time, SoundState.NotPlaying);
			break;
		}
		default:
			return false;
		}
		return true;
	}

	private bool SwitchFrom_PlayingMid(SoundState nextState)
	{
		if (nextState == SoundState.PlayingEnd)
		{
			PlayAudio(soundComponent.tailClip, loop: false, 0f);
			SwitchStatesInFuture(soundComponent.tailClip.length, SoundState.NotPlaying);
			KillFlash();
		}
		else
		{
			return false;
		}
		return true;
	}

	private bool SwitchFrom_PlayingEnd(SoundState nextState)
	{
		switch (nextState)
		{
		case SoundState.NotPlaying:
			Stop();
			break;
		case SoundState.PlayingStart:
		{
			// Maps the tail's progress back into the start clip. Example: 1.8 s into a 3 s tail
			// gives 0.6, so a 2 s start clip resumes at 0.8 s, the factor becomes 0.4 and the loop
			// is due 1.2 s later. A null clip left by Stop counts as 0.
			float num = ((!(audioSource.clip == null)) ? (audioSource.time / audioSource.clip.length) : 0f);
			PlayAudio(soundComponent.startClip, loop: false, soundComponent.startClip.length * (1f - num));
			SwitchStatesInFuture(soundComponent.startClip.length - audioSource.time, SoundState.PlayingMid);
			break;
		}
		default:
			return false;
		}
		return true;
	}

	private SoundState SwitchStates(SoundState currentState, SoundState nextState)
	{
		if (logTransitions)
		{
			Debug.Log($"Transition from {currentState} -> {nextState}");
		}
		// Allowed moves are NotPlaying to Start, Start to Mid or End, Mid to End, and End to
		// NotPlaying or Start. Any other request returns false and keeps the current state.
		bool flag = false;
		switch (currentState)
		{
		case SoundState.NotPlaying:
			weapon.IsFiringBlocked = true;
			flag = SwitchFrom_NotPlaying(nextState);
			break;
		case SoundState.PlayingStart:
			weapon.IsFiringBlocked = true;
			flag = SwitchFrom_PlayingStart(nextState);
			break;
		case SoundState.PlayingMid:
			weapon.IsFiringBlocked = false;
			flag = SwitchFrom_PlayingMid(nextState);
			break;
		case SoundState.PlayingEnd:
			weapon.IsFiringBlocked = true;
			flag = SwitchFrom_PlayingEnd(nextState);
			break;
		default:
			throw new ArgumentOutOfRangeException("Sound state unexpected: " + currentState.ToString() + " - " + nextState.ToString());
		}
		// Sets the final blocking flag from the requested state, whether or not the move was
		// accepted.
		switch (nextState)
		{
		case SoundState.NotPlaying:
		case SoundState.PlayingStart:
		case SoundState.PlayingEnd:
			weapon.IsFiringBlocked = true;
			break;
		case SoundState.PlayingMid:
			weapon.IsFiringBlocked = false;
			break;
		default:
			throw new ArgumentOutOfRangeException("Sound state unexpected: " + currentState.ToString() + " - " + nextState.ToString());
		}
		if (!flag)
		{
			return currentState;
		}
		return nextState;
	}
}
