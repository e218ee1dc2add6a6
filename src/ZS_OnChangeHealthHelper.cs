/*
 * Carries one health change, covering who changed, by how much, its direction and damage type, and
 * whether the target died. It has no static Call, so the caller takes an instance, fills it with
 * Update and dispatches it.
 */
using UnityEngine;
using ZS;

public class ZS_OnChangeHealthHelper : PooledObject, ICallbackSystemStruct<ZS_IOnChangeHealth>
{
    ZS_ConnectedPlayerObject player;
    ZS_Health targetHealth;
    bool isDead;
    ZS_Vector3 direction;
    float damage;
    float healthFrom, healthTo;
    EDamageType damageType;
    GameObject ownerObject;
    OnHealthChangeInfo info;

    /// <summary>
    /// Every field is overwritten on each Update, so a reused pooled instance carries nothing over
    /// from its previous event.
    /// </summary>
    public void Update(ZS_ConnectedPlayerObject player,
        ZS_Health targetHealth,
        bool isDead,
        ZS_Vector3 direction,
        float damage,
        float healthFrom, float healthTo,
        EDamageType damageType,
        GameObject ownerObject,
        OnHealthChangeInfo info)
    {
        this.player = player;
        this.targetHealth = targetHealth;
        this.isDead = isDead;
        this.direction = direction;
        this.damage = damage;
        this.healthFrom = healthFrom;
        this.healthTo = healthTo;
        this.damageType = damageType;
        this.ownerObject = ownerObject;
        this.info = info;
    }

    /// <summary>
    /// Passes the arguments on in the same order Update received them, so both signatures must stay
    /// matched.
    /// </summary>
    void ICallbackSystemStruct<ZS_IOnChangeHealth>.Call(ZS_IOnChangeHealth callback)
    {
        callback.OnChangeHealth(player,
            targetHealth,
            isDead,
            direction,
            damage,
            healthFrom, healthTo,
            damageType,
            ownerObject,
            info);
    }
}
