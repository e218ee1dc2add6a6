/*
 * Raises enemy enter and exit callbacks when a qualifying character's collider enters or leaves
 * any of the building's trigger volumes. OnBuild registers the building with each collision
 * detector's enter and exit callback systems, and OnDisable unregisters it. Each trigger passes
 * the collider through IsValidEnemy, then a pooled helper carries the character to the
 * Callback_DamagingBuildingDamaging listeners. Toggle and TurnOn flip isEnabled, which gates both
 * trigger handlers. They notify Callback_DamagingBuildingToggled before the flag changes, and
 * GetBuildingStatus reports the on or off text from that flag.
 */
using UnityEngine;

public class ZS_BuildingDamaging : ZS_BuildingBase, ZS_IOnTriggerEnter3D, GlobalCallbackSystem.CallbackInterface, ZS_IOnTriggerExit3D
{
    [SerializeField]
    private bool friendlyFire;
    [SerializeField]
    private ZS_CollisionDetection3D[] collisionDetections;
    public CallbackSystem<ZS_IDamagingBuildingToggled> Callback_DamagingBuildingToggled;
    /// <summary>
    /// While false, the triggers stay registered but both handlers return at once, so no enemy
    /// callbacks are raised.
    /// </summary>
    protected bool isEnabled = true;
    [SerializeField]
    private string stateText_On = "On";
    [SerializeField]
    private string stateText_Off = "Off";
    public CallbackSystem<ZS_IDamagingBuildingDamaging> Callback_DamagingBuildingDamaging;
    private float lastDamageDone = float.MinValue;
    private bool damageCalled;
    [SerializeField]
    private bool hostOnly;

    /// <summary>
    /// Pooled carrier that hands the stored enemy to each listener's OnDamagingBuildingEnemyEnter;
    /// Update must set the enemy before Call. The exit helper below mirrors it for
    /// OnDamagingBuildingEnemyExit.
    /// </summary>
    private class ZS_DamagingBuildingDamagingEnterHelper : PooledObject, ICallbackSystemStruct<ZS_IDamagingBuildingDamaging>
    {
        private ZS_CharacterControl enemy;

        public void Update(ZS_CharacterControl enemy)
        {
            this.enemy = enemy;
        }

        void ICallbackSystemStruct<ZS_IDamagingBuildingDamaging>.Call(ZS_IDamagingBuildingDamaging callback)
        {
            callback.OnDamagingBuildingEnemyEnter(enemy);
        }
    }

    private class ZS_DamagingBuildingDamagingExitHelper : PooledObject, ICallbackSystemStruct<ZS_IDamagingBuildingDamaging>
    {
        private ZS_CharacterControl enemy;

        public void Update(ZS_CharacterControl enemy)
        {
            this.enemy = enemy;
        }

        void ICallbackSystemStruct<ZS_IDamagingBuildingDamaging>.Call(ZS_IDamagingBuildingDamaging callback)
        {
            callback.OnDamagingBuildingEnemyExit(enemy);
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnBuild()
    {
        base.OnBuild();

        // With hostOnly set, registration happens only on the host or when the current player
        // identity is invalid. Otherwise the triggers are never registered and this instance
        // raises no enemy callbacks.
        bool enabled = true;
        if (hostOnly)
        {
            enabled = PlatformIntegrationBase.Matchmaking.AreWeHost || PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity.IsInvalid;
        }

        if (enabled)
        {
            foreach(ZS_CollisionDetection3D collisionDetection in collisionDetections)
            {
                collisionDetection.callbackSystem_TriggerEnter.Register(this);
                collisionDetection.callbackSystem_TriggerExit.Register(this);
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Unregisters from every detector, including when OnBuild skipped registration because of
        // hostOnly.
        foreach (ZS_CollisionDetection3D collisionDetection in collisionDetections)
        {
            collisionDetection.callbackSystem_TriggerEnter.Unregister(this);
            collisionDetection.callbackSystem_TriggerExit.Unregister(this);
        }
    }

    void ZS_IOnTriggerEnter3D.CollisionDetection_OnTriggerEnter(ZS_CollisionDetection3D thisObject, Collider other)
    {
        if (!isEnabled)
        {
            return;
        }

        ZS_CharacterControl characterControl = IsValidEnemy(other);
        if (characterControl != null)
        {
            if (Callback_DamagingBuildingDamaging.ShouldCall())
            {
                ZS_DamagingBuildingDamagingEnterHelper helper = ObjectPoolingSystem.GetInstance<ZS_DamagingBuildingDamagingEnterHelper>();
                helper.Update(characterControl);

                Callback_DamagingBuildingDamaging.Call(helper);

                // The helper goes back to the pool as soon as Call returns, so the next trigger
                // can reuse it.
                helper.Release();
            }
        }
    }

    void ZS_IOnTriggerExit3D.CollisionDetection_OnTriggerExit(ZS_CollisionDetection3D thisObject, Collider other)
    {
        if (!isEnabled)
        {
            return;
        }

        ZS_CharacterControl characterControl = IsValidEnemy(other);
        if (characterControl != null)
        {
            if (Callback_DamagingBuildingDamaging.ShouldCall())
            {
                ZS_DamagingBuildingDamagingExitHelper helper = ObjectPoolingSystem.GetInstance<ZS_DamagingBuildingDamagingExitHelper>();
                helper.Update(characterControl);

                Callback_DamagingBuildingDamaging.Call(helper);

                helper.Release();
            }
        }
    }

    /// <summary>
    /// Returns the character only when every check passes: the collider has ZS_PhysicsProperties,
    /// is an important collider and has a health delegate, and that health's target carries
    /// ZS_CharacterControl. The faction must be Zombie, or Human when friendlyFire is set; any
    /// failed check gives null. For example, a Human character with friendlyFire off gives null.
    /// </summary>
    private ZS_CharacterControl IsValidEnemy(Collider other)
    {
        ZS_PhysicsProperties properties = other.GetComponent<ZS_PhysicsProperties>();
        if (properties == null)
        {
            return null;
        }
        if (!properties.IsImportantCollider)
        {
            return null;
        }

        if (properties.Health == null)
        {
            return null;
        }

        ZS_CharacterControl character = properties.Health.TargetGameObject.GetComponent<ZS_CharacterControl>();
        if (character == null)
        {
            return null;
        }

        if (character.GetFaction == ZS_EFaction.Zombie || (friendlyFire && character.GetFaction == ZS_EFaction.Human))
        {
            return character;
        }

        return null;
    }

    override public string GetBuildingStatus()
    {
        if (!isEnabled)
        {
            return stateText_Off;
        }
        else
        {
            return stateText_On;
        }
    }

    public void Toggle()
    {
        TurnOn(!isEnabled);
    }

    public void TurnOn(bool on)
    {
        // Requesting the current state returns early, so Toggled listeners only hear real changes.
        if (on == isEnabled)
        {
            return;
        }

        // Listeners receive the new value while isEnabled still holds the old one.
        if (Callback_DamagingBuildingToggled.ShouldCall())
        {
            Callback_DamagingBuildingToggled.Call((callback) =>
            {
                callback.OnDamagingBuildingToggled(on);
            });
        }

        isEnabled = on;
        if (isEnabled)
        {
            TurnOn();
        }
        else
        {
            TurnOff();
        }
    }

    /// <summary>
    /// Empty; it runs after isEnabled has been set to true, and TurnOff runs after it has been set
    /// to false.
    /// </summary>
    public void TurnOn()
    {

    }

    public void TurnOff()
    {

    }
}
