/*
 * Each frame the drone bobs its mesh, turns its two aim axes toward the attack target, moves
 * toward the movement target, and fires while the stored trigger state is Pressed. The two targets
 * are tagged unions: one Target struct whose ETarget field says which member holds the location.
 * Movement writes back into the attack target: when nothing is being attacked, it aims the drone
 * along its direction of travel. Fire records who is firing and raises OnTriggerStateChanged,
 * which subclasses use for networking. SetManager should be called before Fire is called with
 * Released, because that shot uses the manager's game object.
 */
using UnityEngine;

/// <summary>
/// Drone that follows a movement target, aims two axes at an attack target and fires its weapon
/// each frame while the trigger state is Pressed and the weapon reports it can fire.
/// </summary>
public class ZS_DroneController : ZS_NetworkedMonoBehaviour
{
    #region Setup

    [SerializeField]
    [HideInInspector]
    private CachedComponent<ZS_Faction> faction;

    [SerializeField]
    [HideInInspector]
    private CachedComponent<ZS_PlaneWeaponRaytrace> weapon;

    [SerializeField]
    private Transform targetingRotation;
    [SerializeField]
    private Barrel leftBarrel;
    [SerializeField]
    private Barrel rightBarrel;
    [SerializeField]
    private ZS_BuildingTurret.HorizontalAxis horizontalAxis;
    [SerializeField]
    private ZS_BuildingTurret.VerticalAxis verticalAxis;

    [SerializeField]
    private Transform meshParent;
    [SerializeField]
    private DatabaseValueFloat _bobbleDistance;
    [SerializeField]
    private DatabaseValueFloat _bobbleSpeed;
    [SerializeField]
    private DatabaseValueFloat _flyAboveTarget;
    [SerializeField]
    private DatabaseValueFloat _topSpeed;
    [SerializeField]
    private DatabaseValueFloat _searchDistance;
    [SerializeField]
    private DatabaseValueFloatNew moveWithin;

    public ZS_DroneController()
    {
        // Faction comes from this object, and the weapon is searched for among the children.
        faction = new CachedComponent<ZS_Faction>(this, ESourceOfCachedComponent.GetComponent, true, true, false, false);
        weapon = new CachedComponent<ZS_PlaneWeaponRaytrace>(this, ESourceOfCachedComponent.GetComponentInChildren, true, true, false, false);
    }

    #endregion // Setup

    #region Properties

    public ZS_Faction Faction { get { return faction.GetComponent; } }
    public ZS_PlaneWeaponBase Weapon { get { return weapon.GetComponent; } }

    private ZS_ConnectedPlayerObject currentFiring_ownerPlayer;
    private GameObject currentFiring_owner;
    private ZS_WeaponTrigger.TriggerState currentState = ZS_WeaponTrigger.TriggerState.Released;

    private float bobbleDistance { get { return _bobbleDistance; } }
    private float bobbleSpeed { get { return _bobbleSpeed; } }
    public float flyAboveTarget { get { return _flyAboveTarget; } }
    private float topSpeed { get { return _topSpeed; } }
    public float SearchDistance { get { return _searchDistance; } }
    private float MoveWithin { get { return moveWithin; } }

    public Vector3 TargetingCentre { get { return targetingRotation.position; } }
    public Vector3 TargetingVector { get { return targetingRotation.forward; } }

    [System.Serializable]
    private struct Barrel
    {
        public Transform rotating;
        public Transform barrelEnd;
        public ZS_Laser laser;
    }

    public enum ETarget
    {
        None,
        Transform,
        Position,
        Vector,
    }

    /// <summary>
    /// Only the member selected by targetType is meaningful. The Set and Reset methods clear the
    /// members that do not apply.
    /// </summary>
    private struct Target
    {
        [SerializeField]
        [ConditionalEnable("targetType", ETarget.Transform)]
        public Transform targetTransform;
        [SerializeField]
        [ConditionalEnable("targetType", ETarget.Position)]
        public Vector3 targetPosition;
        [SerializeField]
        [ConditionalEnable("targetType", ETarget.Vector)]
        public Vector3 targetVector;
        [SerializeField]
        public ETarget targetType;
    }

    private Target movementTarget;
    private Target attackTarget;

    [SerializeField]
    private DatabaseValueBool distributeRewrd;

    protected ZS_DroneManager droneManager;
    /// <summary>
    /// Every child laser's reach is set to SearchDistance once, in Start.
    /// </summary>
    private ZS_Laser[] lasers;

    #endregion // Properties

    #region Start / Update

    protected void Start()
    {
        lasers = GetComponentsInChildren<ZS_Laser>();
        foreach (var laser in lasers)
            laser.MaxLength = SearchDistance;
    }

    protected void Update()
    {
        BobbingLogic();
        UpdateCurrent();
    }

    private void UpdateCurrent()
    {
        var deltaTime = Time.deltaTime;

        // Aiming runs before movement, so a heading that MovementLogic writes into attackTarget is
        // aimed at on the next frame.
        TargettingLogic(deltaTime);
        MovementLogic(deltaTime);

        // Fire weapon
        var weapon = Weapon;
        // Per-frame fire happens while the trigger is Pressed, for the owner that Fire recorded;
        // a release fires its single shot in Fire instead.
        if (currentState == ZS_WeaponTrigger.TriggerState.Pressed && weapon.CanFire())
        {
            // Shots start at the weapon's barrel constraint and travel along its forward axis.
            var barrelEnd = weapon.GunBarrelConstraintTransform;
            weapon.Fire(currentFiring_ownerPlayer, currentFiring_owner, Faction.Faction, barrelEnd.position, barrelEnd.position + barrelEnd.forward, currentState, distributeRewrd, 1f);
        }
    }

    #endregion

    #region Unit Logic

    private void BobbingLogic()
    {
        if (bobbleDistance <= 0 || bobbleSpeed <= 0)
            return;

        // Only local y is overwritten, so the bob stays within ±bobbleDistance. For example,
        // distance 0.5 and speed 2 swing y from -0.5 to 0.5 with a period of π seconds.
        var bobbling = Mathf.Sin(Time.time * bobbleSpeed) * bobbleDistance;
        var current = meshParent.localPosition;
        current.y = bobbling;
        meshParent.localPosition = current;
    }

    private void MovementLogic(float deltaTime)
    {
        if (movementTarget.targetType == ETarget.None)
            return;

        var current = transform.position;
        Vector3 target;

        switch (movementTarget.targetType)
        {
            case ETarget.Transform:
                if (movementTarget.targetTransform == null)
                    return;
                target = movementTarget.targetTransform.position;
                break;
            case ETarget.Position:
                target = movementTarget.targetPosition;
                break;
            case ETarget.Vector:
                // A Vector target is relative, so the drone keeps heading in that direction and
                // never arrives.
                target = current + movementTarget.targetVector;
                break;
            case ETarget.None:
                return;
            default:
                DebugWrapper.LogException($"Undealt target type {movementTarget.targetType}");
                return;
        }

        // The drone holds station flyAboveTarget units above whatever it follows.
        target.y += flyAboveTarget;

        Vector3 toTarget = target - current;
        // Distance left after allowing the MoveWithin margin. For example, with topSpeed 10 and a
        // 0.02 s frame, maxDelta is 0.2. A target 5 away with MoveWithin 2 leaves 3, so the drone
        // steps 0.2 toward it. Once the remaining distance drops to 0.2 or less, the drone stops
        // moving.
        float distanceToTarget = toTarget.magnitude - MoveWithin;
        float maxDelta = topSpeed * deltaTime;

        if (distanceToTarget > maxDelta)
        {
            transform.position = current + toTarget.normalized * maxDelta;
        }

        // Built from the offset measured before this frame's step, on the horizontal plane only.
        var toTargetFlat = new Vector2(toTarget.x, toTarget.z);

        // If there is nothing to attack, the overide the attack-target to be towards where we are moving
        if (attackTarget.targetType == ETarget.None || attackTarget.targetType == ETarget.Vector)
        {
            // A zero flat offset, for example when the target is straight above or below, leaves
            // the previous heading unchanged.
            if (toTargetFlat.sqrMagnitude > 0)
            {
                toTargetFlat.Normalize();
                attackTarget.targetType = ETarget.Vector;
                // An aim point 10 units ahead along travel. Vertical is zero, so the guns level
                // out while cruising.
                attackTarget.targetVector = new Vector3(toTargetFlat.x, 0, toTargetFlat.y) * 10;
            }
        }
    }

    private void TargettingLogic(float deltaTime)
    {
        if (attackTarget.targetType == ETarget.None)
            return;

        var current = transform.position;
        Vector3 target;

        switch (attackTarget.targetType)
        {
            case ETarget.Transform:
                if (attackTarget.targetTransform == null)
                    return;
                target = attackTarget.targetTransform.position;
                break;
            case ETarget.Position:
                target = attackTarget.targetPosition;
                break;
            case ETarget.Vector:
                target = current + attackTarget.targetVector;
                break;
            case ETarget.None:
                return;
            default:
                DebugWrapper.LogException($"Undealt target type {attackTarget.targetType}");
                return;
        }

        var toTarget = target - current;
        // Yaw and pitch come from LookRotation's Euler angles, which are in the 0 to 360 range. A
        // slight upward pitch therefore arrives as, for example, 350 rather than -10.
        var horizontalAngle = Quaternion.LookRotation(toTarget).eulerAngles.y;
        horizontalAxis.MoveTowards(horizontalAngle, deltaTime);
        var verticalAngle = Quaternion.LookRotation(toTarget, Vector3.up).eulerAngles.x;
        verticalAxis.MoveTowards(verticalAngle, deltaTime);
    }

    public void SetManager(ZS_DroneManager droneManager)
    {
        this.droneManager = droneManager;

        // Following the manager's transform makes the drone trail its owner's character.
        SetMovementTarget(droneManager.transform);
    }

    public void SetMovementTarget(Vector3 target)
    {
        movementTarget.targetType = ETarget.Position;
        movementTarget.targetPosition = target;
        movementTarget.targetTransform = null;
    }

    public void SetMovementTarget(Transform target)
    {
        movementTarget.targetType = ETarget.Transform;
        movementTarget.targetPosition = Vector3.zero;
        movementTarget.targetTransform = target;
    }

    public void ResetMovementTarget()
    {
        movementTarget.targetType = ETarget.None;
        movementTarget.targetPosition = Vector3.zero;
        movementTarget.targetTransform = null;
    }

    public virtual void SetAttackTarget(Vector3 target)
    {
        attackTarget.targetType = ETarget.Position;
        attackTarget.targetPosition = target;
        attackTarget.targetTransform = null;

        // Aims at once with a zero time step instead of waiting for the next Update.
        TargettingLogic(0);
    }

    public void SetAttackTarget(Transform target)
    {
        attackTarget.targetType = ETarget.Transform;
        attackTarget.targetPosition = Vector3.zero;
        attackTarget.targetTransform = target;

        TargettingLogic(0);
    }

    public void ResetAttackTarget()
    {
        attackTarget.targetType = ETarget.None;
        attackTarget.targetPosition = Vector3.zero;
        attackTarget.targetTransform = null;
    }

    public void ResetAttackTargetIfTarget()
    {
        // Only explicit targets are cleared. A Vector heading written by MovementLogic is left in
        // place.
        if (attackTarget.targetType == ETarget.Position || attackTarget.targetType == ETarget.Transform)
        {
            ResetAttackTarget();
        }
    }

    public void Fire(ZS_WeaponTrigger.TriggerState triggerState)
    {
        // A release fires one shot here, credited to the manager's game object and without reward
        // distribution. It then clears the stored owners.
        if (triggerState == ZS_WeaponTrigger.TriggerState.Released)
        {
            var weapon = Weapon;
            var barrelEnd = weapon.GunBarrelConstraintTransform;
            weapon.Fire(ZS_PlaceableObject.OwningPlayerGlobal(Owner), droneManager.gameObject, Faction.Faction, barrelEnd.position, barrelEnd.position + barrelEnd.forward, triggerState, false, 1f);

            currentFiring_ownerPlayer = null;
            currentFiring_owner = null;
        }
        else
        {
            // A press or hold stores the owner player and this drone, and UpdateCurrent then fires
            // each frame with them.
            currentFiring_ownerPlayer = ZS_PlaceableObject.OwningPlayerGlobal(Owner);
            currentFiring_owner = gameObject;
        }

        // Repeating the same state does not raise OnTriggerStateChanged again.
        if (currentState != triggerState)
        {
            currentState = triggerState;

            OnTriggerStateChanged(currentState);
        }
    }

    protected virtual void OnTriggerStateChanged(ZS_WeaponTrigger.TriggerState triggerState) { }

    #endregion // Logic

    public bool IsOnTarget(float tolerance)
    {
        // Both axes must be within tolerance of their goal. Axis Delta is signed, so it is
        // compared by absolute value.
        return Mathf.Abs(horizontalAxis.Delta) <= tolerance && Mathf.Abs(verticalAxis.Delta) <= tolerance;
    }
}
