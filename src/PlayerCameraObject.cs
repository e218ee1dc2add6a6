/*
 * Keeps a shared stack of camera locks, each pairing an anchor Transform with the object that
 * claimed it, and moves the camera root under whichever anchor is on top. LockCamera turns the
 * camera root on, starts a move to the anchor and pushes the pair. UnlockCamera removes the pair
 * and, when it was on top, moves the camera to the next live anchor or back to its original
 * parent. Moves run as a coroutine on the player camera component: the camera glides in world
 * space along that component's curves, then is parented to the anchor with a zero local pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCameraObject
{
	public const float kDefaultTransitionSpeed = 0.5f;

	/// <summary>
	/// Shared by every instance: the last entry is the active lock, and entries whose anchor
	/// Transform has been destroyed can stay until an owner on top unlocks.
	/// </summary>
	public static List<KeyValuePair<Transform, PlayerCameraObject>> sStack = new List<KeyValuePair<Transform, PlayerCameraObject>>();

	private Transform originalParent;

	private ZS_PlayerCamera playerCam;

	private Coroutine smoothMovementCoroutine;

	/// <summary>
	/// Set by LockCamera and cleared by any UnlockCamera call that passes its checks, even when the
	/// entry is not found in the stack.
	/// </summary>
	private bool locked;

	private ZS_Vector3 smoothTransitionStartPosition;

	private ZS_Vector3 smoothTransitionStartEulel;

	private float smoothTransitionPerc;

	public static int StackCount
	{
		get
		{
			return sStack.Count;
		}
	}

	private Transform cameraTransform { get; }

	public bool IsLocked
	{
		get
		{
			return locked;
		}
	}

	public PlayerCameraObject(ZS_PlayerCamera playerCam, Transform cameraTransform, Transform originalParent)
	{
		this.playerCam = playerCam;
		this.cameraTransform = cameraTransform;
		this.originalParent = originalParent;
	}

	/// <summary>
	/// A second call while still locked only logs and returns, so one instance holds at most one
	/// entry in the stack.
	/// </summary>
	public void LockCamera(Transform t, float transition = kDefaultTransitionSpeed)
	{
		if (IsLocked)
		{
			DebugWrapper.LogException("We have already locked ourselves");
			return;
		}
		KeyValuePair<Transform, PlayerCameraObject> item = new KeyValuePair<Transform, PlayerCameraObject>(t, this);
		cameraTransform.gameObject.SetActive(value: true);
		SetCameraTo(t, transition);
		sStack.Add(item);
		locked = true;
	}

	/// <summary>
	/// When force is true and the stack empties, the camera is not sent back to its original
	/// parent.
	/// </summary>
	public void UnlockCamera(bool force = false)
	{
		bool invalid = false;
		if (!IsLocked)
		{
			DebugWrapper.LogException("We haven't locked ourselves");
			invalid = true;
		}
		if (sStack.Count == 0)
		{
			DebugWrapper.LogException("We haven't locked ourselves");
			invalid = true;
		}
		if (!invalid)
		{
			locked = false;
			KeyValuePair<Transform, PlayerCameraObject> keyValuePair = sStack[sStack.Count - 1];
			// Only the owner of the top entry moves the camera; an owner further down removes its
			// entry and returns, leaving the camera where it is.
			if (keyValuePair.Value == this)
			{
				sStack.RemoveAt(sStack.Count - 1);
			}
			else
			{
				for (int i = 0; i < sStack.Count; i++)
				{
					if (sStack[i].Value == this)
					{
						sStack.RemoveAt(i);
						return;
					}
				}
				DebugWrapper.LogException("We're not in the stack, weird");
				return;
			}
			// Unity's overloaded null check is true for destroyed Transforms, so this pops entries
			// whose anchor has been destroyed until a live anchor is on top or the stack is empty.
			while (sStack.Count > 0 && !(sStack[sStack.Count - 1].Key != null))
			{
				sStack.RemoveAt(sStack.Count - 1);
			}
			if (sStack.Count > 0)
			{
				keyValuePair = sStack[sStack.Count - 1];
				// The new top entry's own owner moves the camera, using the default transition
				// time.
				keyValuePair.Value.SetCameraTo(keyValuePair.Key);
			}
			else if (!force && cameraTransform != null)
			{
				cameraTransform.transform.SetParent(originalParent);
			}
		}
	}

	/// <summary>
	/// Does nothing when the camera root is already parented to t, so locking onto the current
	/// anchor starts no movement.
	/// </summary>
	private void SetCameraTo(Transform t, float transition = kDefaultTransitionSpeed)
	{
		if (cameraTransform == null)
		{
			Debug.LogError("cameraTransform is null");
		}
		if (cameraTransform.transform.parent != t)
		{
			if (smoothMovementCoroutine != null)
			{
				// This stops every coroutine on the player camera component, including a
				// transition started by another lock object, so only the newest move runs.
				playerCam.StopAllCoroutines();
			}
			smoothMovementCoroutine = playerCam.StartCoroutine(SmoothTransition(t, transition));
		}
	}

	/// <summary>
	/// A transition of zero or less skips the glide and snaps straight to the anchor.
	/// </summary>
	private IEnumerator SmoothTransition(Transform to, float transition = kDefaultTransitionSpeed)
	{
		if (transition > 0f)
		{
			smoothTransitionStartPosition = cameraTransform.transform.position;
			smoothTransitionStartEulel = cameraTransform.transform.eulerAngles;
			// The camera is unparented and its world pose written back so it stays in place while
			// the old anchor keeps moving.
			cameraTransform.transform.SetParent(null);
			cameraTransform.transform.position = smoothTransitionStartPosition;
			cameraTransform.transform.eulerAngles = smoothTransitionStartEulel;
			smoothTransitionPerc = 0f;
			while (smoothTransitionPerc < 1f)
			{
				yield return null;
				float frameTime = Time.deltaTime;
				if (frameTime <= 0f)
				{
					// When time is paused, deltaTime is zero, so unscaled time keeps the glide
					// advancing.
					frameTime = Time.unscaledDeltaTime;
				}
				// Progress rises by frameTime / transition each frame: with transition 0.5 at 60
				// frames per second it gains about 0.033 a frame, so the loop ends after about 30
				// frames.
				smoothTransitionPerc += frameTime / transition;
				float t = Mathf.Clamp(playerCam.TranslationCurve.Evaluate(smoothTransitionPerc), 0f, 1f);
				Vector3 position = Vector3.Lerp(smoothTransitionStartPosition, to.position, t);
				cameraTransform.transform.position = position;
				// The angle curve is sampled at 1.1 times the progress, so at progress 1 it reads
				// the curve at 1.1; the clamp keeps both weights between 0 and 1.
				float t2 = Mathf.Clamp(playerCam.AngleCurve.Evaluate(smoothTransitionPerc * 1.1f), 0f, 1f);
				ZS_Vector3 euler = ZS_Utilities.LerpAngle(smoothTransitionStartEulel, to.eulerAngles, t2);
				cameraTransform.transform.eulerAngles = euler;
			}
		}
		// Once parented, the zeroed local pose puts the camera exactly on the anchor and it then
		// follows the anchor.
		cameraTransform.transform.SetParent(to);
		cameraTransform.transform.localPosition = Vector3.zero;
		cameraTransform.transform.localRotation = Quaternion.identity;
		cameraTransform.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// True only when this instance owns the top entry, the lock that currently drives the camera.
	/// </summary>
	public bool IsLockedByMe()
	{
		if (sStack.Count == 0)
		{
			return false;
		}
		if (sStack[sStack.Count - 1].Value == this)
		{
			return true;
		}
		return false;
	}
}
