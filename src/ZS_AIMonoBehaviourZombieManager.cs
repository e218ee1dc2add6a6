/*
 * Runs a zombie AI on the generic state machine with five states. Idle moves to AttackMove when an
 * enemy exists and to Roaming otherwise. Roaming wanders around the point where it entered until
 * an enemy appears. AttackMove walks toward the closest enemy and hands over to AttackRanged or
 * AttackMelee when their conditions hold. The attack states drop back to Idle when they lose their
 * target. States reach movement, path finding and the attack components through CommonState, which
 * forwards to this component's members, and those components are looked up once in OnInitialise.
 * The AI switches itself off when its own character dies.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ZS_AIMonoBehaviourZombieManager : ZS_AIMonoBehaviourManager<ZS_AIMonoBehaviourZombieManager.EState>, ZS_IOnCharacterDied, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
	/// <summary>
	/// Orders states by enum value; the base class only tests the result for zero.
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
		/// Has no state object: the base setup skips it, and State throws for it.
		/// </summary>
		Invalid = -1,
		Idle,
		Roaming,
		AttackMove,
		AttackRanged,
		AttackMelee
	}

	[Serializable]
	private abstract class CommonState : StateBase
	{
		private ZS_AIMonoBehaviourZombieManager ThisManager => Manager as ZS_AIMonoBehaviourZombieManager;

		protected bool HasMelee => ThisManager.HasMelee;

		protected ZS_ZombieMeleeAttack MeleeAttack => ThisManager.MeleeAttack;

		protected bool HasRanged => ThisManager.HasRanged;

		protected ZS_ZombieRangedAttack RangedAttack => ThisManager.RangedAttack;

		protected void MeleeAttackStart()
		{
			ThisManager.MeleeAttackStart();
		}

		protected void MeleeAttackEnd()
		{
			ThisManager.MeleeAttackEnd();
		}

		protected void RangedAttackStart(Action doneCallback)
		{
			ThisManager.RangedAttackStart(doneCallback);
		}

		protected void RangedAttackEnd()
		{
			ThisManager.RangedAttackEnd();
		}

		protected void RangedSetTarget(ZS_CharacterControl target)
		{
			ThisManager.RangedSetTarget(target);
		}

		protected ZS_PhysicsProperties GetMeleeTarget()
		{
			return ThisManager.meleeAttack.GetValidTarget();
		}

		protected float MoveTo(ZS_Vector3 position)
		{
			return ThisManager.MoveTo(position);
		}

		protected void RotateTowards(ZS_Vector3 position)
		{
			ThisManager.RotateTowards(position);
		}

		protected void StopPathfinder()
		{
			ThisManager.StopPathfinder();
		}

		protected ZS_CharacterControl GetTarget()
		{
			return ThisManager.GetTarget();
		}
	}

	[Serializable]
	private sealed class IdleState : CommonState
	{
		public override string GetDebugName()
		{
			return "ZS_AIMonoBehaviourZombieManager.IdleState";
		}

		/// <summary>
		/// Returns true after choosing AttackMove so that state also runs this tick. Roaming
		/// returns false and begins updating on the next tick.
		/// </summary>
		public override bool UpdateState()
		{
			if ((bool)GetTarget())
			{
				SwitchStates(EState.AttackMove);
				return true;
			}
			SwitchStates(EState.Roaming);
			return false;
		}
	}

	[Serializable]
	private sealed class AttackRangedState : CommonState
	{
		private ZS_CharacterControl target;

		private float distance;

		[SerializeField]
		private float cooldown;

		/// <summary>
		/// Game time at which the next ranged attack may start.
		/// </summary>
		private float cooldownReady;

		/// <summary>
		/// True from RangedAttackStart until AttackEnded resets it or the state exits.
		/// </summary>
		private bool attacking;

		public override string GetDebugName()
		{
			return "ZS_AIMonoBehaviourZombieManager.AttackRangedState";
		}

		protected override void OnInitialise()
		{
			base.OnInitialise();
			// Makes the first attack available as soon as the state is entered.
			cooldownReady = Time.time;
		}

		public override void EnterState()
		{
			base.EnterState();
			target = GetTarget();
			// With no enemy, the state hands over to Idle while it is still being entered.
			if (target == null)
			{
				SwitchStates(EState.Idle);
			}
		}

		public override void ExitState()
		{
			base.ExitState();
			// Ends an attack still in progress, so leaving mid-attack does not leave it running.
			if (attacking)
			{
				attacking = false;
				RangedAttackEnd();
			}
		}

		public override void UpdateStateNow()
		{
			base.UpdateStateNow();
			target = GetTarget();
			if (target == null)
			{
				SwitchStates(EState.Idle);
				return;
			}
			// Starts only when the cooldown has passed and no attack is running. AttackEnded is
			// the completion callback.
			if (cooldownReady <= Time.time && !attacking)
			{
				attacking = true;
				RangedAttackStart(AttackEnded);
			}
			// Running out of range drops to idle, but the target is still set afterward in the
			// same call.
			// Flat, as the walk state measures the range it switches here by.
			distance = (Position - target.TargetPoint).XZ.magnitude;
			if (distance > RangedAttack.AttackRange)
			{
				SwitchStates(EState.Idle);
			}
			RangedSetTarget(target);
		}

		private void AttackEnded()
		{
			// Only a positive cooldown clears attacking here. With a cooldown of zero or less,
			// attacking stays true and no new attack starts until the state exits. Example:
			// cooldown 2 ending at time 10 allows the next attack at 12.
			if (cooldown > 0f)
			{
				cooldownReady = Time.time + cooldown;
				attacking = false;
				RangedAttackEnd();
			}
		}
	}

	[Serializable]
	private sealed class AttackMeleeState : CommonState
	{
		private ZS_CharacterControl target;

		private ZS_PhysicsProperties physicsTarget;

		private GameObject targetGameObject;

		public override string GetDebugName()
		{
			return "ZS_AIMonoBehaviourZombieManager.AttackMeleeState";
		}

		public override void EnterState()
		{
			base.EnterState();
			// Starts the melee attack and halts path following, so the zombie stands and attacks.
			MeleeAttackStart();
			StopPathfinder();
		}

		public override void ExitState()
		{
			base.ExitState();
			MeleeAttackEnd();
			target = null;
			physicsTarget = null;
			targetGameObject = null;
		}

		public override bool UpdateState()
		{
			// Needs both a closest enemy and a melee target. Losing either returns to Idle, and
			// returning false leaves Idle's update for the next tick.
			if ((target = GetTarget()) == null || (physicsTarget = GetMeleeTarget()) == null)
			{
				SwitchStates(EState.Idle);
				return false;
			}
			targetGameObject = physicsTarget.Health.TargetGameObject;
			// Turns toward the object that carries the melee target's health, not toward the enemy
			// character.
			RotateTowards(targetGameObject.transform.position);
			return false;
		}
	}

	[Serializable]
	private sealed class AttackMoveState : CommonState
	{
		private ZS_CharacterControl target;

		private ZS_PhysicsProperties physicsTarget;

		private float distance;

		public override string GetDebugName()
		{
			return "ZS_AIMonoBehaviourZombieManager.AttackMoveState";
		}

		public override void EnterState()
		{
			base.EnterState();
			// Reset so no stale distance survives from an earlier entry.
			distance = float.PositiveInfinity;
		}

		public override void ExitState()
		{
			base.ExitState();
			target = null;
			physicsTarget = null;
			distance = float.PositiveInfinity;
			StopPathfinder();
		}

		public override void UpdateStateNow()
		{
			ZS_CharacterControl closest = GetTarget();
			bool shouldExit = false;
			// Replaces a changed target. A null target sends the state to Idle and ends this
			// update.
			if (closest != target || closest == null)
			{
				target = closest;
				if (closest == null)
				{
					SwitchStates(EState.Idle);
					shouldExit = true;
				}
			}
			if (shouldExit)
			{
				return;
			}
			Vector3 position = closest.transform.position;
			// MoveTo returns the flat distance to the enemy and either steps directly or uses the
			// path finder.
			distance = MoveTo(position);
			if (HasRanged && RangedAttack.AttackRange >= distance)
			{
				ZS_Vector3 ownPosition = Position;
				// The segment runs 1 unit above both the zombie's and the enemy's positions. The
				// switch to ranged happens only when CheckCollisions returns true for it.
				Vector3 start = new Vector3(ownPosition.x, ownPosition.y + 1f, ownPosition.z);
				Vector3 end = new Vector3(position.x, position.y + 1f, position.z);
				if (ZS_TentaclePull.CheckCollisions(start, end, checkBuildings: true, checkExtra: false, checkReverse: false))
				{
					SwitchStates(EState.AttackRanged);
				}
			}
			// Runs even after a ranged switch. When a melee target is also found, the later switch
			// wins and the state ends in AttackMelee.
			if (!HasMelee)
			{
				return;
			}
			physicsTarget = GetMeleeTarget();
			if (physicsTarget != null)
			{
				SwitchStates(EState.AttackMelee);
			}
		}

		public override void OnDrawGizmosSelected()
		{
			base.OnDrawGizmosSelected();
			if (HasRanged)
			{
				Gizmos.color = new Color(0f, 0f, 1f, 0.5f);
				Gizmos.DrawSphere(Position, RangedAttack.AttackRange);
			}
		}
	}

	[Serializable]
	private sealed class RoamingState : CommonState
	{
		private enum ESubState
		{
			Waiting,
			Moving
		}

		[SerializeField]
		private Range roamRange = new Range(0f, 5f);

		[SerializeField]
		private Range waitingTimer;

		/// <summary>
		/// A destination counts as reached within this flat distance.
		/// </summary>
		[SerializeField]
		private float reachedDestinationTolerance = 1f;

		private ZS_Vector3 startingPosition;

		private ZS_Vector3 targetPosition;

		private float endWaitingTime;

		private float movingStarted;

		private float distanceToTarget;

		[SerializeField]
		[ReadOnly]
		private ESubState currentSubState;

		public override string GetDebugName()
		{
			return "ZS_AIMonoBehaviourZombieManager.RoamingState";
		}

		public override void EnterState()
		{
			base.EnterState();
			// Re-anchors the wander area each time the state is entered.
			startingPosition = Position;
			currentSubState = ESubState.Waiting;
			GenerateWaitingTime();
		}

		public override bool UpdateState()
		{
			// An enemy interrupts roaming. Returning true lets AttackMove update in the same tick.
			if ((bool)GetTarget())
			{
				SwitchStates(EState.AttackMove);
				return true;
			}
			switch (currentSubState)
			{
			case ESubState.Waiting:
				if (Time.time >= endWaitingTime)
				{
					currentSubState = ESubState.Moving;
					GenerateEndPosition();
				}
				break;
			case ESubState.Moving:
				distanceToTarget = MoveTo(targetPosition);
				// On arrival it stops moving and starts a new random wait.
				if (distanceToTarget <= reachedDestinationTolerance)
				{
					GenerateWaitingTime();
					StopPathfinder();
					currentSubState = ESubState.Waiting;
				}
				break;
			default:
				throw new NotImplementedException(currentSubState.ToString());
			}
			return false;
		}

		private void GenerateWaitingTime()
		{
			// Picks a wait between the timer's bounds. For example, bounds 2 to 4 at time 10 end
			// the wait between 12 and 14.
			endWaitingTime = Time.time + RandWrapper.Random(waitingTimer.min, waitingTimer.max);
			movingStarted = Time.time;
		}

		private void GenerateEndPosition()
		{
			// A random direction and a random distance within roamRange, added to startingPosition
			// rather than the current position, so wandering stays around the anchor.
			ZS_Vector2 direction = ZS_Utilities.VectorFromAngleDeg(RandWrapper.Random(0f, 360f));
			float roamDistance = RandWrapper.Random(roamRange.min, roamRange.max);
			targetPosition = startingPosition + (direction * roamDistance).XZY(0f);
		}

		public override void OnDrawGizmosSelected()
		{
			base.OnDrawGizmosSelected();
			ZS_Vector3 center = startingPosition;
			// Before initialisation there is no manager to read a position from, so the anchor is
			// drawn instead.
			if (IsInitialised)
			{
				center = Position;
				if (currentSubState == ESubState.Moving)
				{
					Gizmos.color = new Color(0f, 0f, 1f, 0.5f);
					Gizmos.DrawLine(center, targetPosition);
				}
			}
			Gizmos.color = new Color(0f, 0.5f, 0f, 0.5f);
			Gizmos.DrawSphere(center, roamRange.min);
			Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
			Gizmos.DrawSphere(center, roamRange.max);
			Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
			Gizmos.DrawSphere(center, reachedDestinationTolerance);
		}
	}

	/// <summary>
	/// One comparer instance shared by all zombies.
	/// </summary>
	private static readonly Comparer<EState> kDefaultComparer = new Comparer();

	/// <summary>
	/// Assigned in the inspector. Any state left unassigned is logged during initialisation.
	/// </summary>
	[SerializeField]
	private IdleState idleState;

	[SerializeField]
	private AttackMoveState attackMoveState;

	[SerializeField]
	private RoamingState roamingState;

	[SerializeField]
	private AttackRangedState attackRangedState;

	[SerializeField]
	private AttackMeleeState attackMeleeState;

	private ZS_CharacterControl characterControl;

	private ZS_ZombieMeleeAttack meleeAttack;

	private ZS_ZombieRangedAttack rangedAttack;

	private ZS_AIPathFinder pathFinder;

	private bool hasMelee;

	private bool hasRanged;

	private bool hasPathfinder;

	protected override EState GetInvalidState => EState.Invalid;

	protected override EState GetIdleState => EState.Idle;

	protected override Comparer<EState> EnumComparer => kDefaultComparer;

	public ZS_CharacterControl CharacterControl => characterControl;

	protected ZS_ZombieMeleeAttack MeleeAttack => meleeAttack;

	protected ZS_ZombieRangedAttack RangedAttack => rangedAttack;

	protected bool HasMelee => hasMelee;

	protected bool HasRanged => hasRanged;

	protected bool HasPathfinder => hasPathfinder;

	/// <summary>
	/// Caches the optional components once. The has flags let states skip missing attack and path
	/// finder components without further lookups.
	/// </summary>
	protected override void OnInitialise()
	{
		base.OnInitialise();
		GetComponent(out meleeAttack);
		GetComponent(out rangedAttack);
		GetComponent(out pathFinder);
		GetComponent(out characterControl);
		hasMelee = meleeAttack != null;
		hasRanged = rangedAttack != null;
		hasPathfinder = pathFinder != null;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		GlobalCallbackSystem.RegisterCallback<ZS_IOnCharacterDied>(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnCharacterDied>(this);
	}

	protected override void OnEnterLogic()
	{
		base.OnEnterLogic();
		// Sets the path finder's start position each time logic begins, that is, on every
		// registration.
		if ((bool)pathFinder)
		{
			pathFinder.SetStartPosition(base.transform.position);
		}
	}

	protected override StateBase State(EState key)
	{
		switch (key)
		{
		case EState.Idle:
			return idleState;
		case EState.Roaming:
			return roamingState;
		case EState.AttackMove:
			return attackMoveState;
		case EState.AttackRanged:
			return attackRangedState;
		case EState.AttackMelee:
			return attackMeleeState;
		default:
			throw new NotImplementedException(key.ToString());
		}
	}

	void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
	{
		// Only this zombie's own death matters. Turning the AI off also disables the component,
		// which unregisters it.
		if (character == characterControl)
		{
			IsAIEnabled = false;
			base.enabled = false;
		}
	}

	/// <summary>
	/// Measures distance on the ground plane only. Under 2 units it stops the path finder and moves
	/// directly by the raw offset; otherwise the path finder, if present, takes over. Either way
	/// the distance is returned; for example, a target 1.5 units away is stepped to directly.
	/// </summary>
	private float MoveTo(ZS_Vector3 position)
	{
		Vector3 currentPosition = base.transform.position;
		ZS_Vector2 offset = new ZS_Vector2(position.x - currentPosition.x, position.z - currentPosition.z);
		float magnitude = offset.magnitude;
		if (magnitude < 2f)
		{
			StopPathfinder();
			characterControl.MovePlayer(offset);
			return magnitude;
		}
		if (HasPathfinder)
		{
			pathFinder.GoTowards(position);
		}
		return magnitude;
	}

	private void RotateTowards(ZS_Vector3 position)
	{
		ZS_Vector2 direction = (position - characterControl.transform.position).XZ;
		// A zero direction is skipped, because it gives no heading to turn to.
		if (direction.sqrMagnitude > 0f)
		{
			characterControl.RotateTowards(direction);
		}
	}

	private void StopPathfinder()
	{
		if (HasPathfinder)
		{
			pathFinder.Stop();
		}
	}

	/// <summary>
	/// The closest character of the enemy faction, or null when there is none.
	/// </summary>
	private ZS_CharacterControl GetTarget()
	{
		return ZS_CharacterManager.GetClosestCharacter(GetEnemyFaction(), base.transform.position);
	}

	/// <summary>
	/// Virtual, so subclasses can change how attacks start, end and pick targets.
	/// </summary>
	protected virtual void MeleeAttackStart()
	{
		MeleeAttack.AttackStart();
	}

	protected virtual void MeleeAttackEnd()
	{
		MeleeAttack.AttackEnd();
	}

	protected virtual void RangedAttackStart(Action doneCallback)
	{
		RangedAttack.AttackStart(doneCallback);
	}

	protected virtual void RangedAttackEnd()
	{
		RangedAttack.AttackEnd();
	}

	protected virtual void RangedSetTarget(ZS_CharacterControl target)
	{
		RangedAttack.SetTarget(target);
	}
}
