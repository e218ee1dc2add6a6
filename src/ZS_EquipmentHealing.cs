/*
 * A single-use item that asks its character to heal, and can only be used while health is below
 * full.
 */
using System;
using UnityEngine;

[Serializable]
public class ZS_EquipmentHealing : ZS_EquipmentSingleUse
{
    public float healAmount = 15;
    
    protected override void OnUse()
    {
        base.OnUse();


        if (CharacterControl != null)
        {
            CharacterControl.ExecuteHealing();
        }
    }


    public override bool CanUse()
    {
        // A HealthPerc of 1 means full health, so the item is unusable then.
        return base.CanUse() && CharacterControl.Health.HealthPerc < 1;
    }
}
