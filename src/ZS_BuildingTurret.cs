using UnityEngine;
using static PlatformIntegration_Networking;

// A turret consists of: 
// Horizontal transform (moves left and right)
// Vertical transform (moves up and down)
public class ZS_BuildingTurret : ZS_BuildingBase, ZS_IOnPlaneWeaponOutOfAmmo
{
    /// <summary>
    /// Pitch axis limited to the min and max range, with angles kept in -180 to 180.
    /// </summary>
    [System.Serializable]
    public struct VerticalAxis
    {
        public Transform transform;
        public float min;
        public float max;
        public float rotationSpeed;

        private float delta;
        public float Delta
        {
            get
            {
                return delta;
            }
            set
            {
                delta = value;
            }
        }

        public void MoveTowards(float target, float time)
        {
            float stepSize = time * rotationSpeed;

            // Euler X comes back as 0 to 360; shifting above 180 lets a small upward pitch compare
            // as negative, e.g. 350 becomes -10.
            if (target > 180.0f)
            {
                target -= 360.0f;
            }

            Vector3 currentEulerAngles = transform.eulerAngles;
            float current = currentEulerAngles.x;

            if (current > 180.0f)
            {
                current -= 360.0f;
            }

            float cachedDelta = Mathf.DeltaAngle(current, target);
            if (cachedDelta < 0.0f)
            {
                // Snaps onto the target when it is closer than one step, so the barrel does not
                // overshoot and jitter.
                if (-cachedDelta < stepSize)
                {
                    current = target;
                }
                else
                {
                    current -= stepSize;

                    // The limits are applied only while stepping, so a snap to a target outside
                    // min or max is left unclamped.
                    if (current < min)
                    {
                        current = min;
                    }
                }
            }
            else if (cachedDelta < stepSize)
            {
                current = target;
            }
            else
            {
                current += stepSize;

                if (current > max)
                {
                    current = max;
                }
            }

            currentEulerAngles.x = current;
            transform.eulerAngles = currentEulerAngles;
            // Remaining error is kept for IsOnTarget; it stays non-zero when the limits stop the
            // barrel short.
            delta = Mathf.DeltaAngle(current, target);
        }
    }

    /// <summary>
    /// Yaw axis with no limits, turning by the shortest way.
    /// </summary>
    [System.Serializable]
    public struct HorizontalAxis
    {
        public Transform transform;

        public float rotationSpeed;

        private float delta;
        private float deltaPerc;
        public float Delta
        {
            get
            {
                return delta;
            }
            set
            {
                delta = value;
            }
        }
        public float DeltaPerc
        {
            get
            {
                return deltaPerc;
            }
        }

        public void MoveTowards(float target, float time)
        {
            float stepSize = time * rotationSpeed;

            Vector3 currentEulerAngles = transform.eulerAngles;

            float newAngles = Mathf.MoveTowardsAngle(currentEulerAngles.y, target, stepSize);

            currentEulerAngles.y = newAngles;
            transform.eulerAngles = currentEulerAngles;
            delta = Mathf.DeltaAngle(newAngles, target);
            // Remaining error as a fraction of one frame's step; above 1 means still more than a
            // frame away, and it drives the rotation sound volume. A zero step divides by zero
            // here.
            deltaPerc = Mathf.Abs(delta) / stepSize;
        }
    }

    [SerializeField]
    private HorizontalAxis horizontalTransform;

    [SerializeField]
    private VerticalAxis verticalTransform;

    [SerializeField]
    private Transform barrelEnd;
    public Transform BarrelEnd
    {
        get
        {
            return barrelEnd;
        }
    }

    [SerializeField]
    private Transform turretTarget;
    protected Vector3 TurretTargetPosition
    {
        get
        {
            return turretTarget.position;
        }
    }


    public class TriggerStateChangedMessage : InstancedGameMessage
    {
        private uint triggerState;
        public ZS_WeaponTrigger.TriggerState TriggerState
        {
            get
            {
                return (ZS_WeaponTrigger.TriggerState)triggerState;
            }
            set
            {
                triggerState = (uint)value;
            }
        }

        public TriggerStateChangedMessage() : base(EInstancedGameMessages.Turret_TriggerStateChanged)
        {

        }

        public void Set(ZS_WeaponTrigger.TriggerState triggerState)
        {
            TriggerState = triggerState;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            // The trigger state is packed into a single bit, so only values 0 and 1 survive the
            // message.
            parser.Serialize(ref triggerState, 1, "triggerState");
        }
    }

    public class LookAtMessage : InstancedGameMessage
    {
        public ZS_Vector3 Target
        {
            get
            {
                return target.v;
            }
            set
            {
                target.v = value;
            }
        }
        private CompressedVector3 target = new CompressedVector3(1);

        public LookAtMessage() : base(EInstancedGameMessages.Turret_LookAt)
        {

        }

        public void Set(ZS_Vector3 target)
        {
            Target = target;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            
            target.Parse(parser);
        }
    }

    /// <summary>
    /// Both axes must be within the tolerance in degrees.
    /// </summary>
    public bool IsOnTarget(float tolerance)
    {
        return Mathf.Abs(horizontalTransform.Delta) <= tolerance && Mathf.Abs(verticalTransform.Delta) <= tolerance;
    }

    // Vector3 relative to world space
    public ZS_Vector3 GetCurrentBarrelEndPosition()
    {
        return barrelEnd.position;
    }

    [SerializeField]
    private ZS_PlaneWeaponRaytrace weapon;
    public ZS_PlaneWeaponBase Weapon
    {
        get
        {
            return weapon;
        }
    }

    [SerializeField]
    private ZS_AudioController rotatingAudioController;

    [SerializeField]
    private AudioCollection rotatingAudio;

    protected bool updateTarget = true;

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        SetTurretTargetDefault();
        weapon.OnPlaneWeaponOutOfAmmo.Register(this);

        if (rotatingAudioController != null && rotatingAudio != null)
        {
            rotatingAudioController.Play(rotatingAudio, 0.0f);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        weapon.OnPlaneWeaponOutOfAmmo.Unregister(this);
    }

    protected void SetTurretTargetDefault()
    {
        // Default aim is 10 units ahead and 10 down from the barrel, giving a resting downward
        // tilt.
        turretTarget.position = barrelEnd.position + barrelEnd.forward * 10.0f - Vector3.up * 10.0f;
    }

    protected virtual void LateUpdate()
    {
        if (updateTarget)
        {
            // Calculate wanted values
            Vector3 centre = turretTarget.position;

            Vector3 dirHorizontal = centre - horizontalTransform.transform.position;
            Vector3 dirVertical = centre - barrelEnd.transform.position;

            float targetHorizontal = Quaternion.LookRotation(dirHorizontal).eulerAngles.y;
            // The cross product supplies an up vector so the pitch read from X is taken in the
            // plane of the aim direction.
            float targetVertical = Quaternion.LookRotation(dirVertical, Vector3.Cross(dirVertical, Vector3.up)).eulerAngles.x;

            // Move
            float deltaTime = Time.deltaTime;

            horizontalTransform.MoveTowards(targetHorizontal, deltaTime);
            verticalTransform.MoveTowards(targetVertical, deltaTime);
            
            if (rotatingAudioController != null)
            {
                float delta = Mathf.Clamp(horizontalTransform.DeltaPerc, 0.0f, 1.0f);
                rotatingAudioController.SetTargetVolume(delta);
            }
        }

        // Fires every frame the trigger is held, using the owner saved by the last Fire call.
        if (currentState == ZS_WeaponTrigger.TriggerState.Held && weapon.CanFire())
        {
            Transform weaponTransform = weapon.GunBarrelConstraintTransform;

            Vector3 source = weaponTransform.position;
            Vector3 target = source + weaponTransform.forward;

            weapon.Fire(currentFiring_ownerPlayer, currentFiring_owner, Faction.Faction, source, target, currentState, DistributeReward());
        }
    }

    private ZS_ConnectedPlayerObject currentFiring_ownerPlayer;
    private GameObject currentFiring_owner;

    protected virtual bool DistributeReward()
    {
        return false; // Do not distribute rewards by default
    }

    // What it says on the tin
    public virtual void LookAt(ZS_Vector3 lookAt)
    {
        // Marking both axes far off makes IsOnTarget false until the next LateUpdate measures the
        // new target.
        horizontalTransform.Delta = float.MaxValue;
        verticalTransform.Delta = float.MaxValue;

        turretTarget.position = lookAt;
    }

    private ZS_WeaponTrigger.TriggerState currentState = ZS_WeaponTrigger.TriggerState.Released;
    public void Fire(ZS_ConnectedPlayerObject ownerPlayer, ZS_WeaponTrigger.TriggerState triggerState, GameObject owner)
    {
        Fire(PlatformIntegration.Instance.GetPlayerID(), ownerPlayer, triggerState, owner);
    }

    public void Fire(PlayerIdentity sendingIdentity, ZS_ConnectedPlayerObject ownerPlayer, ZS_WeaponTrigger.TriggerState triggerState, GameObject owner)
    {
        // A release triggers one last weapon shot with the release state, with reward distribution
        // always off, before the saved owner is cleared.
        if(triggerState == ZS_WeaponTrigger.TriggerState.Released)
        {
            // We need to fire once more
            Transform weaponTransform = weapon.GunBarrelConstraintTransform;

            Vector3 source = weaponTransform.position;
            Vector3 target = source + weaponTransform.forward;

            weapon.Fire(ownerPlayer, owner, Faction.Faction, source, target, triggerState, false);

            currentFiring_ownerPlayer = null;
            currentFiring_owner = null;
        }
        else
        {
            currentFiring_ownerPlayer = ownerPlayer;
            currentFiring_owner = owner;
        }

        // The hook runs only on a real change, so repeated Held calls do not resend it.
        if (currentState != triggerState)
        {
            currentState = triggerState;
            OnTriggerStateChanged(sendingIdentity, currentState);
        }
    }

    protected virtual void OnTriggerStateChanged(PlayerIdentity sendingIdentity, ZS_WeaponTrigger.TriggerState triggerState)
    {

    }

    void ZS_IOnPlaneWeaponOutOfAmmo.OnPlaneWeaponOutOfAmmo(ZS_PlaneWeaponBase weapon)
    {
        OnTurretOutOfAmmo(weapon);
    }

    protected virtual void OnTurretOutOfAmmo(ZS_PlaneWeaponBase weapon)
    {

    }
}
