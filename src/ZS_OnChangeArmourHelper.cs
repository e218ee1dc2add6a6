/*
 * Carries an armour change for a health component, moving it from armourFrom to armourTo. It has
 * no static Call, so the caller must fill it with Update and then dispatch it.
 */
using UnityEngine;
using ZS;

public class ZS_OnChangeArmourHelper : PooledObject, ICallbackSystemStruct<ZS_IOnChangeArmour>
{
    ZS_Health targetHealth;
    float armourFrom, armourTo;

    public void Update(
        ZS_Health targetHealth,
        float armourFrom, float armourTo)
    {
        this.targetHealth = targetHealth;
        this.armourFrom = armourFrom;
        this.armourTo = armourTo;
    }

    /// <summary>
    /// Explicit implementation, so this is only reachable through the interface.
    /// </summary>
    void ICallbackSystemStruct<ZS_IOnChangeArmour>.Call(ZS_IOnChangeArmour callback)
    {
        callback.OnChangeArmour(targetHealth,
            armourFrom, armourTo);
    }
}
