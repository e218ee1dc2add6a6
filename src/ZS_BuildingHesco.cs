/*
 * Spreads damage across a group of buildings. When a health change reaches OnChangeHealth, the
 * same damage amount is applied to each building in buildingsBeingBoosted. It is also applied to
 * this building's own health when the change was for another target. The weAreTakingDamage flag
 * makes nested calls during that spread return immediately.
 */
using UnityEngine;

public class ZS_BuildingHesco : ZS_BuildingBase
{
    [SerializeField]
    private ZS_BuildingBase[] approvedPrefabsToBoostEditor;
    [SerializeField]
    [ReadOnlyAttribute]
    private int[] approvedPrefabsToBoost;

    private System.Collections.Generic.List<ZS_BuildingBase> buildingsBeingBoosted;

    private bool weAreTakingDamage;
    private void CheckBuildingBoost(ZS_BuildingBase building, float angle)
    {
        if (building == null)
        {
            return;
        }
    }

    protected override void OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        // Re-entry guard: while damage is being passed to the boosted buildings, any nested call
        // returns without reaching base.
        if (weAreTakingDamage)
        {
            return;
        }

        base.OnChangeHealth(player, targetHealth, isDead, direction, damage, healthFrom, healthTo, damageType, ownerObject, info);
        if (targetHealth != this.Health)
        {
            // The change was for another target, so this building takes the same amount as a
            // Direct attack with no reward distribution.
            Health.TakeDamage(null, damage, direction, damageType, ownerObject, EAttackType.Direct, false);

            if (buildingsBeingBoosted != null)
            {
                weAreTakingDamage = true;
                foreach (ZS_BuildingBase building in buildingsBeingBoosted)
                {
                    //if the target was this building it has already taken its damage.
                    if (building.gameObject == targetHealth.TargetGameObject)
                    {
                        continue;
                    }

                    building.Health.TakeDamage(null, damage, direction, damageType, ownerObject, EAttackType.Direct, false);
                }
                weAreTakingDamage = false;
            }
        }
        else
        {
            // The change was this building's own, so every boosted building takes the damage; the
            // guard flag stays false during this loop.
            if (buildingsBeingBoosted != null)
            {
                foreach (ZS_BuildingBase building in buildingsBeingBoosted)
                {
                    building.Health.TakeDamage(null, damage, direction, damageType, ownerObject, EAttackType.Direct, false);
                }
            }
        }
    }
}
