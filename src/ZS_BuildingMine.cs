/*
 * Mine building that triggers on contact: the collision detectors under mineTransform are gathered
 * once, listened to while the mine is enabled, and a zombie, or a human when friendlyFire is on,
 * entering one kills the mine, whose death then explodes it.
 */
using UnityEngine;

public class ZS_BuildingMine : ZS_BuildingExplosive, ZS_IOnTriggerEnter3D, GlobalCallbackSystem.CallbackInterface
{
    [SerializeField]
    private Transform mineTransform;
    private ZS_CollisionDetection3D[] mineCollisions;

    protected override void OnInstantiate()
    {
        base.OnInstantiate();
        // Gathered here once; OnEnable and OnDisable iterate this array, so it must be filled
        // first.
        mineCollisions = mineTransform.GetComponentsInChildren<ZS_CollisionDetection3D>();
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        foreach (var collider in mineCollisions)
            collider.callbackSystem_TriggerEnter.Register(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Pairs with the registration in OnEnable, so a disabled mine gets no trigger callbacks.
        foreach (var collider in mineCollisions)
            collider.callbackSystem_TriggerEnter.Unregister(this);
    }

    void ZS_IOnTriggerEnter3D.CollisionDetection_OnTriggerEnter(ZS_CollisionDetection3D thisObject, Collider other)
    {
        // Colliders reach the character through ZS_HealthDelegate.TargetGameObject.
        var healthDelegate = other.gameObject.GetComponent<ZS_HealthDelegate>();
        if (healthDelegate != null)
        {
            var character = healthDelegate.TargetGameObject.GetComponent<ZS_CharacterControl>();
            if (character)
            {
                if (character.GetFaction == ZS_EFaction.Zombie || (friendlyFire && character.GetFaction == ZS_EFaction.Human))
                {
                    // Maximum damage to its own health with no player kills the mine, which leads
                    // to BuildingDied.
                    Health.TakeDamage((ZS_ConnectedPlayerObject)null, float.MaxValue, ZS_Vector3.zero, EDamageType.Unknown, gameObject, EAttackType.Direct, false, 1f, 1f, 1f);
                }
            }
        }
    }

    protected override void BuildingDied()
    {
        base.BuildingDied();
        // Explodes at the mine's position after the base death handling.
        ExplodeThis((ZS_Vector3)transform.position, null);
    }

}
