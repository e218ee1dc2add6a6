/*
 * Runs a drone's AI as a state manager with a single Attack state, which is also the idle state.
 * Each update the Attack state checks its target and searches again for the closest zombie within
 * maxDistance when the current one is missing, too far or out of range. Each frame it points the
 * drone's attack target at that zombie's target point and holds the fire trigger while the drone
 * is on target within tolerance. Movement and attack calls on the manager are forwarded to the
 * ZS_DroneControllerNetworked component, which is fetched through a cached component lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_AIMonoBehaviourDroneManager : ZS_AIMonoBehaviourManager<ZS_AIMonoBehaviourDroneManager.EState>
{
	/// <summary>
	/// Orders states by the enum's underlying integer values.
	/// </summary>
	private class Comparer : Comparer<EState>
	{
		public override int Compare(EState x, EState y)
		{
			return x.CompareTo(y);
		}
	}

	public enum EState
	{
		/// <summary>
		/// Returned as the manager's invalid state; State() throws NotImplementedException for it
		/// because only Attack has a case.
		/// </summary>
		Invalid = -1,
		Attack
	}

	[Serializable]
	private abstract class CommonState : StateBase
	{
		private ZS_AIMonoBehaviourDroneManager ThisManager
		{
			get
			{
				return base.Manager as ZS_AIMonoBehaviourDroneManager;
			}
		}

		/// <summary>
		/// Forwards to the drone controller, which checks whether the drone is aimed at its attack
		/// target within the given tolerance.
		/// </summary>
		protected bool IsOnTarget(float tolerance)
		{
			return ThisManager.DroneController.IsOnTarget(tolerance);
		}

		protected ZS_ZombieController GetTarget(float quickLimit)
		{
			ZS_DroneControllerNetworked droneController = ThisManager.DroneController;
			// Searches from the controller's targeting centre out to its search distance;
			// quickLimit is the distance the Attack state passes in, maxDistance.
			return ZS_AIMonoBehaviourAutoSentryManager.GetTargetClosest(droneController.TargetingCentre, droneController.SearchDistance, quickLimit);
		}

		protected void ResetAttackTargetIfTarget()
		{
			ThisManager.ResetAttackTargetIfTarget();
		}

		protected void FirePressed()
		{
			ThisManager.DroneController.Fire(ZS_WeaponTrigger.TriggerState.Pressed);
		}

		protected void FireReleased()
		{
			ThisManager.DroneController.Fire(ZS_WeaponTrigger.TriggerState.Released);
		}

		protected bool IsZombieInRange(ZS_ZombieController zombie)
		{
			ZS_DroneControllerNetworked droneController = ThisManager.DroneController;
			// Passes a 360 degree angle, so the zombie's direction from the targeting vector does
			// not limit the range test.
			return ZS_AIMonoBehaviourAutoSentryManager.IsZombieInRange(zombie, droneController.TargetingCentre, droneController.SearchDistance, 360f, droneController.TargetingVector);
		}

		protected void RotateToTarget(ZS_Vector3 targetPoint)
		{
			ThisManager.SetAttackTarget(targetPoint);
		}

		protected float DistanceToTarget(ZS_ZombieController zombie)
		{
			// Straight-line distance in world units from the drone manager's transform to the
			// zombie's transform.
			return (ThisManager.transform.position - zombie.transform.position).magnitude;
		}
	}

	[Serializable]
	private sealed class AttackState : CommonState
	{
		/// <summary>
		/// Aim tolerance passed to IsOnTarget before firing counts as allowed.
		/// </summary>
		[SerializeField]
		private float tolerance = 1f;

		/// <summary>
		/// Greatest distance at which a target is kept; beyond it UpdateState searches again.
		/// </summary>
		[SerializeField]
		private float maxDistance = 5f;

		private ZS_ZombieController target;

		private bool firing;

		public override string GetDebugName()
		{
			return "ZS_DroneAIManager.AttackState";
		}

		public override void EnterState()
		{
			base.EnterState();
			target = null;
			firing = false;
		}

		public override void ExitState()
		{
			base.ExitState();
		}

		/// <summary>
		/// Only picks or drops the target; aiming and firing happen in UpdateStateNow.
		/// </summary>
		public override bool UpdateState()
		{
			// Runs a new search when there is no target, it is farther than maxDistance, or it
			// has left the range.
			if (target == null || DistanceToTarget(target) > maxDistance || !IsZombieInRange(target))
			{
				target = GetTarget(maxDistance);
			}
			if (target == null)
			{
				// When no zombie is found, the drone's attack target is cleared through
				// ResetAttackTargetIfTarget.
				ResetAttackTargetIfTarget();
			}
			return false;
		}

		public override void UpdateStateNow()
		{
			base.UpdateStateNow();
			bool flag = false;
			// A target that has left the range is dropped here, so the trigger is released later
			// in this same call.
			if (target != null)
			{
				if (IsZombieInRange(target))
				{
					RotateToTarget(target.CharacterController.TargetPoint);
					if (IsOnTarget(tolerance))
					{
						flag = true;
					}
				}
				else
				{
					target = null;
				}
			}
			// The trigger is pressed again every frame while on target, but released only once, on
			// the first frame it goes off target. For example, with firing true and flag false it
			// releases and sets firing false; the next frame both are false, so nothing is sent.
			if (flag || flag != firing)
			{
				if (flag)
				{
					FirePressed();
				}
				else
				{
					FireReleased();
				}
				firing = flag;
			}
		}

		/// <summary>
		/// Draws a red line to the target's transform and a blue line to the point the drone aims
		/// at.
		/// </summary>
		public override void OnDrawGizmos()
		{
			base.OnDrawGizmos();
			if (target != null)
			{
				Gizmos.color = Color.red;
				Gizmos.DrawLine(Position, target.transform.position);
				Gizmos.color = Color.blue;
				Gizmos.DrawLine(Position, target.CharacterController.TargetPoint);
			}
		}
	}

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_DroneControllerNetworked> droneController;

	[SerializeField]
	private AttackState attackState;

	private static readonly Comparer<EState> kDefaultComparer = new Comparer();

	public ZS_DroneControllerNetworked DroneController
	{
		get
		{
			return droneController.GetComponent;
		}
	}

	public float flyAboveTarget
	{
		get
		{
			return DroneController.flyAboveTarget;
		}
	}

	protected override EState GetInvalidState
	{
		get
		{
			return EState.Invalid;
		}
	}

	protected override EState GetIdleState
	{
		get
		{
			return EState.Attack;
		}
	}

	protected override Comparer<EState> EnumComparer
	{
		get
		{
			return kDefaultComparer;
		}
	}

	public ZS_AIMonoBehaviourDroneManager()
	{
		droneController = new CachedComponent<ZS_DroneControllerNetworked>(this);
	}

	protected override StateBase State(EState key)
	{
		switch (key)
		{
		case EState.Attack:
			return attackState;
		default:
			throw new NotImplementedException(key.ToString());
		}
	}

	public void SetMovementTarget(Vector3 target)
	{
		DroneController.SetMovementTarget(target);
	}

	public void SetMovementTarget(Transform target)
	{
		DroneController.SetMovementTarget(target);
	}

	public void ResetMovementTarget()
	{
		DroneController.ResetMovementTarget();
	}

	public void SetAttackTarget(Vector3 target)
	{
		DroneController.SetAttackTarget(target);
	}

	public void SetAttackTarget(Transform target)
	{
		DroneController.SetAttackTarget(target);
	}

	public void ResetAttackTarget()
	{
		DroneController.ResetAttackTarget();
	}

	public void ResetAttackTargetIfTarget()
	{
		DroneController.ResetAttackTargetIfTarget();
	}
}
