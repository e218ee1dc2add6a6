/*
 * Holds when any collider that collisionDetection currently records as a trigger belongs to a
 * faction whose attitude toward the helper's faction is one of the selected kinds. Awake turns
 * trigger recording on, because the test reads only that recorded list.
 */
using UnityEngine;

public class ZS_AIBehaviour_Condition_EnemyInRange : ZS_AIBehaviour_Condition
{
    [SerializeField]
    private ZS_AIBehaviour_Helper_GetTarget targetFaction;

    [SerializeField]
    private ZS_CollisionDetection3D collisionDetection;

    [SerializeField]
    bool targetFriendly;
    [SerializeField]
    bool targetNeutral = true;
    [SerializeField]
    bool targetHostile = true;

    protected void Awake()
    {
        // To use triggers, we must record them.
        if (!collisionDetection.RecordActiveTriggers)
        {
            collisionDetection.RecordActiveTriggers = true;
        }
    }

    public override bool DoesConditionMeet()
    {
        // The helper's faction is our own side; each collider's faction is compared against it.
        ZS_EFaction ourFaction = targetFaction.Faction;

        foreach(Collider collider in collisionDetection.CurrentTriggers)
        {
            // Unity's null test also skips colliders that were destroyed while still in the list.
            if (collider == null) continue;

            ZS_PhysicsProperties otherPhysicsProperties = collider.gameObject.GetComponent<ZS_PhysicsProperties>();

            if (otherPhysicsProperties == null || otherPhysicsProperties.Faction == null) continue;

            ZS_EFactionAttitude otherAttitude = ZS_FactionManager.Attitude(ourFaction, otherPhysicsProperties.Faction.Faction);

            // With the defaults (friendly off, neutral and hostile on), a friendly collider is
            // skipped and the first neutral or hostile one returns true.
            if ((targetFriendly && otherAttitude == ZS_EFactionAttitude.Friendly)
                || (targetNeutral && otherAttitude == ZS_EFactionAttitude.Neutral)
                || (targetHostile && otherAttitude == ZS_EFactionAttitude.Hostile))
            {
                return true;
            }
        }
        // Also reached when the trigger list is empty.
        return false;
    }
}
