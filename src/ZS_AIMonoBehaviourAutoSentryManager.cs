/*
 * Drives an automated turret through four states (Idle, Patrol, Attack and Down), each reading and
 * commanding the turret reached through a cached component lookup. Idle hands straight over to
 * Patrol. Patrol sweeps between the left and right limits with a pause at each side, and switches
 * to Attack when the turret is on the active floor and a target is found. Attack aims and fires,
 * falling back to Patrol, Down or Idle. Down waits for the turret to become active and then
 * returns to Idle. The static helpers choose zombies by distance, angle and a line-of-sight
 * raycast that walls and buildings block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZS_AIMonoBehaviourAutoSentryManager
    : ZS_AIMonoBehaviourManager<ZS_AIMonoBehaviourAutoSentryManager.EState>
{
    [SerializeField, HideInInspector]
    private CachedComponent<ZS_BuildingAutomatedTurret> automatedTurret;
    public ZS_BuildingAutomatedTurret AutomatedTurret => automatedTurret.GetComponent;

    public ZS_AIMonoBehaviourAutoSentryManager()
    {
        // Created in the constructor so every state can read AutomatedTurret through the manager.
        automatedTurret = new CachedComponent<ZS_BuildingAutomatedTurret>(this, CachedComponent.ESourceOfCachedComponent.Any, staticComponent: true, recursive: true);
    }

    #region State

    /// <summary>
    /// Invalid is -1, so the real states number from 0: Idle 0, Patrol 1, Attack 2, Down 3.
    /// </summary>
    public enum EState
    {
        Invalid = -1,
        Idle,
        Patrol,
        Attack,
        Down
    }

    /// <summary>
    /// Tells the base manager which values stand for the invalid state and the idle state.
    /// </summary>
    protected override EState GetInvalidState => EState.Invalid;
    protected override EState GetIdleState => EState.Idle;

    /// <summary>
    /// One shared comparer instance is returned on every EnumComparer access; it orders states by
    /// enum value, so Patrol (1) sorts before Attack (2).
    /// </summary>
    private readonly static Comparer<EState> kDefaultComparer = new Comparer();

    protected override Comparer<EState> EnumComparer
    {
        get
        {
            return kDefaultComparer;
        }
    }
    private class Comparer : Comparer<EState>
    {
        public override int Compare(EState x, EState y)
        {
            return x.CompareTo(y);
        }
    }

    [SerializeField]
    private IdleState idleState;

    [SerializeField]
    private PatrolState patrolState;

    [SerializeField]
    private AttackState attackState;

    [SerializeField]
    private DownState downState;

    /// <summary>
    /// Maps each key to its serialized state object; Invalid or any unlisted value throws with the
    /// key's name.
    /// </summary>
    protected override StateBase State(EState key)
    {
        switch (key)
        {
            case EState.Idle:
                return idleState;
            case EState.Patrol:
                return patrolState;
            case EState.Attack:
                return attackState;
            case EState.Down:
                return downState;
            default:
                throw new NotImplementedException(key.ToString());
        }
    }



    [Serializable]
    private abstract class CommonState
        : StateBase
    {
        /// <summary>
        /// Casts the base Manager to this type so the states can reach AutomatedTurret.
        /// </summary>
        private ZS_AIMonoBehaviourAutoSentryManager ThisManager => Manager as ZS_AIMonoBehaviourAutoSentryManager;

        protected float GetScanRadius => ThisManager.AutomatedTurret.SearchAngle;

        protected ZS_Vector3 LeftSideLimit => ThisManager.AutomatedTurret.LeftSideVector();

        protected ZS_Vector3 RightSideLimit => ThisManager.AutomatedTurret.RightSideVector();

        protected bool IsOnTarget(float tolerance)
        {
            return ThisManager.AutomatedTurret.IsOnTarget(tolerance);
        }

        protected void RotateInDirection(ZS_Vector3 direction)
        {
            ThisManager.AutomatedTurret.RotateInDirection(direction);
        }

        protected void RotateToTarget(ZS_Vector3 target)
        {
            ThisManager.AutomatedTurret.RotateToTarget(target);
        }

        /// <summary>
        /// The states use this so a turret whose floor index differs from the client's current
        /// level floor index neither picks targets nor fires.
        /// </summary>
        protected bool IsActiveFloor()
        {
            int turretIndex = ThisManager.AutomatedTurret.FloorIndex;
            int activeIndex = ZS_GameManagerClient.Instance.LevelFloorIndex;

            return turretIndex == activeIndex;
        }

        protected ZS_ZombieController GetTarget()
        {
            var turret = ThisManager.AutomatedTurret;
            // The turret's forward sets the angle limit, while the barrel's forward decides which
            // target lies closest to the gun's current aim.
            return ZS_AIMonoBehaviourAutoSentryManager.GetTarget(turret.TargetingCentre, turret.SearchDistance, turret.SearchAngle, turret.transform.forward, turret.BarrelEnd.forward);
        }
        protected bool IsZombieInRange(ZS_ZombieController zombie)
        {
            var turret = ThisManager.AutomatedTurret;
            // Range is judged against the turret's forward rather than the barrel's, matching the
            // limit GetTarget applies.
            return ZS_AIMonoBehaviourAutoSentryManager.IsZombieInRange(zombie, turret.TargetingCentre, turret.SearchDistance, turret.SearchAngle, turret.transform.forward);
        }
        protected void FirePressed()
        {
            var turret = ThisManager.AutomatedTurret;
            // Pressed and Released are sent as separate calls, both with the owning player and the
            // turret object.
            turret.Fire(turret.OwningPlayer, ZS_WeaponTrigger.TriggerState.Pressed, turret.gameObject);
        }

        protected void FireReleased()
        {
            var turret = ThisManager.AutomatedTurret;
            turret.Fire(turret.OwningPlayer, ZS_WeaponTrigger.TriggerState.Released, turret.gameObject);
        }


        protected void SetTurretState_Idle() { ThisManager.AutomatedTurret.SetState_Idle(); }

        protected void SetTurretState_Attacking() { ThisManager.AutomatedTurret.SetState_Attacking(); }

        protected void SetTurretState_Down() { ThisManager.AutomatedTurret.SetState_Down(); }
        
        protected void SetTurretState_Exhausted() { ThisManager.AutomatedTurret.SetState_Exhausted(); }

        /// <summary>
        /// Exhausted needs an empty magazine, no stored ammo, and a nonzero stored maximum. For
        /// example, 0 current, 0 stored and a maximum of 0 is not exhausted, so DownState uses the
        /// plain down state.
        /// </summary>
        protected bool IsSentryExhausted()
        {
            ZS_WeaponMagazine magazine = ThisManager.AutomatedTurret.Weapon.Magazine;
            return (magazine.CurrentAmmo == 0)
                && (magazine.StoredAmmo == 0 && magazine.StoredAmmoMax != 0);
        }

        protected bool IsTurretActive()
        {
            return ThisManager.AutomatedTurret.IsTurretActive;
        }
    }

    [Serializable]
    private sealed class IdleState
        : CommonState
    {
        public override string GetDebugName()
        {
            return "ZS_AIMonoBehaviourAutoSentryManager.IdleState";
        }

        /// <summary>
        /// Puts the turret in its idle state on every entry.
        /// </summary>
        public override void EnterState()
        {
            base.EnterState();

            SetTurretState_Idle();
        }

        /// <summary>
        /// Moves to Patrol on its first update, so Idle mainly applies the idle turret state and
        /// resets the cycle.
        /// </summary>
        public override bool UpdateState()
        {
            SwitchStates(EState.Patrol);
            return false;
        }
    }

    [Serializable]
    private sealed class PatrolState
        : CommonState
    {
        [Serializable]
        enum ESubState
        {
            Unknown,
            ScanningLeft,
            WaitingLeft,
            ScanningRight,
            WaitingRight
        }

        /// <summary>
        /// Reset to Unknown on every entry, so each patrol starts by turning to the left limit.
        /// </summary>
        private ESubState subState;

        /// <summary>
        /// Game time at which a waiting sub-state resumes turning.
        /// </summary>
        private float contiueAt;

        public override string GetDebugName()
        {
            return "ZS_AIMonoBehaviourAutoSentryManager.PatrolState";
        }

        public override void EnterState()
        {
            base.EnterState();

            subState = ESubState.Unknown;

            SetTurretState_Idle();
        }


        public override bool UpdateState()
        {
            switch (subState)
            {
                // The first update only issues the turn; arrival is checked in ScanningLeft on
                // later updates.
                case ESubState.Unknown:
                    {
                        // move to left side
                        RotateInDirection(LeftSideLimit);
                        subState = ESubState.ScanningLeft;
                    }
                    break;
                case ESubState.ScanningLeft:
                    {
                        // Stays in this sub-state until the turret reports it is within
                        // searchTolerance of the commanded direction.
                        if (IsOnTarget(searchTolerance))
                        {
                            subState = ESubState.WaitingLeft;
                            // For example, arriving at Time.time 12.0 with searchWait 1 resumes at
                            // 13.0.
                            contiueAt = Time.time + searchWait;
                        }
                    }
                    break;
                case ESubState.WaitingLeft:
                    {
                        if (Time.time >= contiueAt)
                        {
                            // move to right side
                            RotateInDirection(RightSideLimit);
                            subState = ESubState.ScanningRight;
                        }
                    }
                    break;
                case ESubState.ScanningRight:
                    {
                        if (IsOnTarget(searchTolerance))
                        {
                            subState = ESubState.WaitingRight;
                            contiueAt = Time.time + searchWait;
                        }
                    }
                    break;
                case ESubState.WaitingRight:
                    {
                        // Loops back to ScanningLeft rather than Unknown, so the sweep runs left
                        // and right for as long as Patrol lasts.
                        if (Time.time >= contiueAt)
                        {
                            // move to left side
                            RotateInDirection(LeftSideLimit);
                            subState = ESubState.ScanningLeft;
                        }
                    }
                    break;
                default:
                    // Reached only by a sub-state value outside the listed cases.
                    throw new NotImplementedException(subState.ToString());
            }

            // check everything?
            if (IsActiveFloor())
            {
                // The search runs on every update in every sub-state, but only on the active
                // floor, and only after this update's sweep step has run.
                var target = GetTarget();
                if (target != null)
                {
                    SwitchStates(EState.Attack);
                }
            }
            return false;
        }

        /// <summary>
        /// Seconds the turret pauses at each side limit.
        /// </summary>
        [SerializeField]
        float searchWait = 1f;
        /// <summary>
        /// Passed to IsOnTarget to decide when a side limit counts as reached.
        /// </summary>
        [SerializeField]
        float searchTolerance = 0.1f;
    }

    [Serializable]
    private sealed class AttackState
        : CommonState
    {
        private ZS_ZombieController target;

        /// <summary>
        /// The trigger state last sent to the turret, used to send Released only when firing stops.
        /// </summary>
        private bool firing;

        /// <summary>
        /// Set on entry; while false, one in-range update turns toward the target without firing.
        /// </summary>
        private bool skippedFrame;

        public override string GetDebugName()
        {
            return "ZS_AIMonoBehaviourAutoSentryManager.AttackState";
        }

        [SerializeField]
        ZS_AudioController audioController;
        [SerializeField]
        AudioCollection targetingCollection;

        /// <summary>
        /// Clears any earlier target and the trigger flag so each attack starts fresh; the
        /// targeting sound plays only when both the audio controller and the collection are set.
        /// </summary>
        public override void EnterState()
        {
            base.EnterState();

            target = null;
            firing = false;

            SetTurretState_Attacking();

            if (audioController != null && targetingCollection!= null)
            {
                audioController.PlayOneShot(targetingCollection);
            }

            skippedFrame = true;
        }


        public override void ExitState()
        {
            base.ExitState();

            // Releases the trigger so whatever state comes next starts without the weapon held
            // down.
            FireReleased();
        }

        /// <summary>
        /// Checks in priority order: the floor goes to Patrol, an inactive turret goes to Down, and
        /// losing the target with no replacement goes to Idle.
        /// </summary>
        public override bool UpdateState()
        {
            if (!IsActiveFloor())
            {
                SwitchStates(EState.Patrol);
                return false;
            }

            if (!IsTurretActive())
            {
                SwitchStates(EState.Down);
                return false;
            }

            // invalidate the target?
            if (target == null || !IsZombieInRange(target))
            {
                // A missing or out-of-range target is replaced by a fresh search; if nothing is
                // found, Idle follows, and Idle then moves to Patrol.
                target = GetTarget();

                if (target == null)
                {
                    SwitchStates(EState.Idle);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Handles aiming and the trigger, separate from UpdateState's transition checks, and sends
        /// a trigger change only when needed.
        /// </summary>
        public override void UpdateStateNow()
        {
            base.UpdateStateNow();

            // default to false, but change to true if firing
            bool fire = false;

            if (target != null)
            {
                if (IsZombieInRange(target))
                {
                    if (!skippedFrame)
                    {
                        skippedFrame = true;
                    }
                    else if (IsOnTarget(tolerance))
                    {
                        // Firing depends on the aim reached by earlier rotation calls, since this
                        // frame's rotation is issued after the check.
                        fire = true;
                    }

                    // Rotation toward the target point is issued whether or not the turret fires
                    // this frame.
                    RotateToTarget(target.CharacterController.TargetPoint);
                }
                else
                {
                    // Cleared here; UpdateState then searches for a new target.
                    target = null;
                }
            }

            if (!IsActiveFloor())
            {
                SwitchStates(EState.Patrol);
                // Forced off so leaving the active floor releases the trigger below.
                fire = false;
            }

            // Pressed is sent on every frame that fire is true. Released is sent once, when fire
            // drops from true to false; for example, firing true and fire false sends Released,
            // and firing becomes false, so nothing more is sent.
            if (fire || (fire != firing))
            {
                if (fire)
                {
                    FirePressed();
                }
                else
                {
                    FireReleased();
                }

                firing = fire;
            }
        }

        /// <summary>
        /// Red line to the target's transform, blue line to the point the turret aims at.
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

        /// <summary>
        /// Aim error allowed by IsOnTarget before the turret fires.
        /// </summary>
        [SerializeField]
        float tolerance = 1f;
    }

    [Serializable]
    private sealed class DownState
        : CommonState
    {
        public override string GetDebugName()
        {
            return "ZS_AIMonoBehaviourAutoSentryManager.DownState";
        }
        /// <summary>
        /// Shows the exhausted state when ammo has run out for good, and the plain down state
        /// otherwise.
        /// </summary>
        public override void EnterState()
        {
            base.EnterState();

            if (IsSentryExhausted())
            {
                SetTurretState_Exhausted();
            }
            else
            {
                SetTurretState_Down();
            }
        }
        public override bool UpdateState()
        {
            // Returns through Idle, which then goes on to Patrol.
            if (IsTurretActive())
            {
                SwitchStates(EState.Idle);
                return false;
            }
            return false;
        }
    }

    #endregion State

    /// <summary>
    /// Skips zombies that are dead, farther than searchDistance from targetingCentre, more than
    /// searchAngle degrees from currentDirection (a searchAngle of 0 or less turns this test off),
    /// or blocked from view. Of the rest, the first one within AcceptableGunDelta of the gun
    /// direction wins at once; otherwise the smallest gun angle wins. For example, zombies 20 and 8
    /// degrees off the gun give the 8-degree one, while one at 3 degrees ends the loop.
    /// </summary>
    public static ZS_ZombieController GetTarget(ZS_Vector3 targetingCentre, float searchDistance, float searchAngle, ZS_Vector3 currentDirection, ZS_Vector3 gunDirection)
    {
        // Angles use only the XZ components, so height is ignored for direction, while distance
        // uses the full 3D magnitude.
        float currentDeg = ZS_Utilities.CalculateAngleDeg(currentDirection.XZ);
        float gunDeg = ZS_Utilities.CalculateAngleDeg(gunDirection.XZ);

        // A pooled hit buffer is borrowed here and released before returning.
        ZS_RaycastCache cachedHits = ObjectPoolingSystem.GetInstance<ZS_RaycastCache>();

        List<ZS_ZombieController> zombies = ZS_ZombieManagerClient.GetZombies();
        ZS_ZombieController nearestZombie = null;
        float nearestZombieAngleDelta = float.MaxValue;

        foreach (ZS_ZombieController zombie in zombies)
        {
            // A health fraction of zero or less counts as dead.
            if (zombie.Health.HealthPerc <= 0f) continue;

            ZS_Vector3 zombieDelta = zombie.CharacterController.TargetPoint - targetingCentre;

            float zombieMag = zombieDelta.magnitude;
            // too far!
            if (zombieMag > searchDistance) continue;

            // DeltaAngle wraps around 360, so a heading of 350 and a zombie at 10 differ by 20
            // degrees and pass a searchAngle of 30.
            float zombieDeg = ZS_Utilities.CalculateAngleDeg(new ZS_Vector3(zombieDelta).XZ);

            // too wide!?
            if (searchAngle > 0f && Mathf.Abs(Mathf.DeltaAngle(currentDeg, zombieDeg)) > searchAngle) continue;

            // do we hit something?
            bool shouldContinue = false;
            // Casts only as far as the zombie's target point, on the physical layer; hits beyond
            // the pooled array's size are not returned.
            int hits = Physics.RaycastNonAlloc(targetingCentre, zombieDelta, cachedHits.hits, zombieMag, ZS_GameUtilities.GetLayerPhysical());
            for (int i = 0; i < hits; ++i)
            {
                RaycastHit hit = cachedHits.hits[i];
                // Hits without physics properties, with a null health target, or that cannot be
                // hit are ignored. A hit without health (a wall) or one whose target is a building
                // rejects this zombie, whatever the hit order.
                ZS_PhysicsProperties physicsProperties = hit.transform.gameObject.GetComponent<ZS_PhysicsProperties>();

                if (physicsProperties == null) continue;

                ZS_HealthDelegate otherHealth = physicsProperties.Health;
                if (otherHealth == null)
                {
                    // blocking walls etc.
                    shouldContinue = true;
                    break;
                }

                GameObject physicsTarget = otherHealth.TargetGameObject;

                if (physicsTarget == null) continue;

                if (physicsProperties.hitSmall.canBeHit == false) continue;

                if (physicsTarget.GetComponent<ZS_BuildingBase>() != null)
                {
                    // our building
                    shouldContinue = true;
                    break;
                }
            }

            if (shouldContinue) continue;

            float deltaAngle = Mathf.Abs(Mathf.DeltaAngle(gunDeg, zombieDeg));
            // Within 5 degrees of the gun, the zombie is taken at once and later zombies are not
            // examined.
            if (deltaAngle <= AcceptableGunDelta)
            {
                // right there dude
                nearestZombie = zombie;
                nearestZombieAngleDelta = deltaAngle;
                break;
            }
            else if (nearestZombieAngleDelta > deltaAngle)
            {
                // Otherwise the smallest gun angle seen so far is kept.
                nearestZombie = zombie;
                nearestZombieAngleDelta = deltaAngle;
            }
        }

        cachedHits.Release();

        return nearestZombie;
    }
    /// <summary>
    /// Same filtering as GetTarget but with no angle test; it prefers the nearest zombie by
    /// distance and stops at the first within quickLimit. With quickLimit 2 and zombies listed at 5
    /// and then 1.5, the one at 5 is held and then replaced by the one at 1.5, which ends the loop.
    /// A zombie at 1.5 listed before one at 1.0 wins.
    /// </summary>
    public static ZS_ZombieController GetTargetClosest(ZS_Vector3 targetingCentre, float searchDistance, float quickLimit)
    {
        ZS_RaycastCache cachedHits = ObjectPoolingSystem.GetInstance<ZS_RaycastCache>();

        List<ZS_ZombieController> zombies = ZS_ZombieManagerClient.GetZombies();
        ZS_ZombieController nearestZombie = null;
        float nearestZombieMag = float.MaxValue;

        foreach (ZS_ZombieController zombie in zombies)
        {
            if (zombie.Health.HealthPerc <= 0f) continue;

            ZS_Vector3 zombieDelta = zombie.CharacterController.TargetPoint - targetingCentre;

            float zombieMag = zombieDelta.magnitude;
            // too far!
            if (zombieMag > searchDistance) continue;

            // do we hit something?
            bool shouldContinue = false;
            // The raycast and blocking rules match GetTarget.
            int hits = Physics.RaycastNonAlloc(targetingCentre, zombieDelta, cachedHits.hits, zombieMag, ZS_GameUtilities.GetLayerPhysical());
            for (int i = 0; i < hits; ++i)
            {
                RaycastHit hit = cachedHits.hits[i];
                ZS_PhysicsProperties physicsProperties = hit.transform.gameObject.GetComponent<ZS_PhysicsProperties>();

                if (physicsProperties == null) continue;

                ZS_HealthDelegate otherHealth = physicsProperties.Health;
                if (otherHealth == null)
                {
                    // blocking walls etc.
                    shouldContinue = true;
                    break;
                }

                GameObject physicsTarget = otherHealth.TargetGameObject;
                if (physicsTarget == null) continue;
                if (physicsProperties.hitSmall.canBeHit == false) continue;

                if (physicsTarget.GetComponent<ZS_BuildingBase>() != null)
                {
                    // our building
                    shouldContinue = true;
                    break;
                }
            }

            if (shouldContinue) continue;

            if (zombieMag <= quickLimit)
            {
                // right there dude
                nearestZombie = zombie;
                nearestZombieMag = zombieMag;
                break;
            }
            else if (nearestZombieMag > zombieMag)
            {
                nearestZombie = zombie;
                nearestZombieMag = zombieMag;
            }
        }

        cachedHits.Release();

        return nearestZombie;
    }

    /// <summary>
    /// Converts forwardVector to an XZ heading, borrows the pooled hit buffer for the check, and
    /// releases it before returning.
    /// </summary>
    public static bool IsZombieInRange(ZS_ZombieController zombie, ZS_Vector3 targetingCentre, float searchDistance, float searchAngle, ZS_Vector3 forwardVector)
    {
        float currentDeg = ZS_Utilities.CalculateAngleDeg(forwardVector.XZ);

        ZS_RaycastCache cachedHits = ObjectPoolingSystem.GetInstance<ZS_RaycastCache>();

        bool result = IsZombieInRange(cachedHits.hits, zombie, targetingCentre, searchDistance, searchAngle, currentDeg);

        cachedHits.Release();

        return result;
    }

    /// <summary>
    /// Degrees between the gun's aim and a zombie within which GetTarget takes the zombie
    /// immediately.
    /// </summary>
    const float AcceptableGunDelta = 5f;

    /// <summary>
    /// Applies the same tests as GetTarget's loop to one zombie: range is the distance limit,
    /// radius is compared in degrees against the heading given in angle, and a radius of 0 or less
    /// skips the angle test. The caller supplies the hit buffer.
    /// </summary>
    protected static bool IsZombieInRange(RaycastHit[] preallocArray, ZS_ZombieController zombie, ZS_Vector3 position, float range, float radius, float angle)
    {
        // A dead zombie is never in range.
        if (zombie.Health.HealthPerc <= 0f) return false;

        ZS_Vector3 zombieDelta = zombie.CharacterController.TargetPoint - position;

        float zombieMag = zombieDelta.magnitude;
        // too far!
        if (zombieMag > range) return false;

        float zombieDeg = ZS_Utilities.CalculateAngleDeg(zombieDelta.XZ);

        // too wide!?
        if (radius > 0f && Mathf.Abs(Mathf.DeltaAngle(angle, zombieDeg)) > radius) return false;

        // do we hit something?
        int hits = Physics.RaycastNonAlloc(position, zombieDelta, preallocArray, zombieMag, ZS_GameUtilities.GetLayerPhysical());
        for (int i = 0; i < hits; ++i)
        {
            RaycastHit hit = preallocArray[i];
            // The first blocking hit (a wall without health or a building) makes the whole check
            // false at once.
            ZS_PhysicsProperties physicsProperties = hit.transform.gameObject.GetComponent<ZS_PhysicsProperties>();

            if (physicsProperties == null) continue;

            ZS_HealthDelegate otherHealth = physicsProperties.Health;
            if (otherHealth == null)
            {
                // blocking walls etc.
                return false;
            }

            GameObject physicsTarget = otherHealth.TargetGameObject;
            if (physicsTarget == null) continue;

            if (physicsProperties.hitSmall.canBeHit == false) continue;

            if (physicsTarget.GetComponent<ZS_BuildingBase>() != null)
            {
                // our building
                return false;
            }
        }
        // Reached when no hit blocks, including when the ray hits nothing.
        return true;
    }
}
