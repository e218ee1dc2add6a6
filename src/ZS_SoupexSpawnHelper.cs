/*
 * Times a pooled effect from the RFX4 library: Perform starts a state machine that keeps the
 * effect visible for the given life, hides it to let it fade for the settings' fade-out time, and
 * then returns the object to the pool. It also looks up positions from the child raycast collision
 * components.
 */
using System;
using UnityEngine;

public class ZS_SoupexSpawnHelper : ZS_PoolObject
{
	/// <summary>
	/// The order of these states is part of the logic, since Update moves forward with
	/// currentState++.
	/// </summary>
	private enum EState
	{
		Init,
		WaitLife,
		WaitFadeout,
		Kill,
		End,
	}

	// Fields
	private RFX4_RaycastCollision [] collisions;

	private RFX4_EffectSettings settings;
	private float timer;
	private float lifeDuration;

	/// <summary>
	/// Starting in End keeps Update idle until Perform is called.
	/// </summary>
	private EState currentState = EState.End;

	// Methods
	protected void OnEnable ()
	{
		collisions = GetComponentsInChildren<RFX4_RaycastCollision> ();
		settings = GetComponent<RFX4_EffectSettings> ();

		if ( settings != null ) {
			settings.IsVisible = true;
		}
	}

	public void Perform ( float life )
	{
		currentState = EState.Init;
		lifeDuration = life;
	}

	private void Update ()
	{
		switch ( currentState ) {
			case EState.Init:
				if ( settings != null ) {
					settings.IsVisible = true;
				}
				timer = Time.time + lifeDuration;
				currentState++;
				break;

			case EState.WaitLife:
				if ( Time.time >= timer ) {
					if ( settings != null ) {
						settings.IsVisible = false;
						// Without effect settings the timer keeps its value from the life wait,
						// which has already passed, so the fade-out wait ends on the next frame.
						timer = Time.time + settings.FadeoutTime;
					}
					currentState++;
				}
				break;

			case EState.WaitFadeout:
				if ( Time.time >= timer ) {
					currentState++;
				}
				break;

			case EState.Kill:
				Kill ();
				currentState++;
				break;

			case EState.End:
				break;

			default:
				throw new Exception ();
		}
	}

	public bool GetPosition ( int index, out Vector3 pos )
	{
		pos = Vector3.zero;

		if ( collisions == null ) {
			return false;
		}

		int _collisionCount = collisions.Length;
		if ( _collisionCount == 0 ) {
			return false;
		}

		// An index past the end is clamped to the last collision, so index 7 with three collisions
		// reads index 2.
		if ( _collisionCount <= index ) {
			index = _collisionCount - 1;
		}

		return collisions [ index ].GetPosition ( out pos );
	}
}
