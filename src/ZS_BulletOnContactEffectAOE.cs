/*
 * Contact effect that spawns a pooled ZS_IncendaryEffect at the bullet's position when activated.
 * It passes the stored blast radius, duration, faction and burn settings plus the bullet's damage,
 * then kills the bullet at once without running any ZS_BulletDestroy components. SetExplosiveStats
 * fills these values and overwrites the serialized burn defaults.
 */
using UnityEngine;

public class ZS_BulletOnContactEffectAOE : ZS_BulletOnContactEffect
{
    [SerializeField]
    private ZS_IncendaryEffect                  explosionEffect;

    private float                               blastRadius;
    private float                               effectDuration;
    [SerializeField]
    private float                               afterBurnDamage = 10.0f;
    [SerializeField]
    private float                               burnFromContact = 0.1f;
    [SerializeField]
    private float                               burnAfterContact = 2.0f;

    /// <summary>
    /// Faction passed to the spawned effect; it keeps its default value unless SetExplosiveStats is
    /// called.
    /// </summary>
    private ZS_EFaction                         owningFaction;

    protected override void                     Awake()
    {
        base.Awake();
    }

    public override void                        Activate(GameObject hitObject)
    {
        base.Activate(hitObject);

        var effect = ZS_GlobalPoolingSystem.SpawnPrefab(explosionEffect, transform.position);
        // Damage is read from the bullet at activation time rather than stored on this component.
        effect.Create(null, owningFaction, blastRadius, effectDuration, OnContact.damage, afterBurnDamage, burnFromContact, burnAfterContact);

        // Kill rather than DestroySelf, so any destroy components on the object are skipped.
        OnContact.Kill();
    }

    public                                      void            SetExplosiveStats(float blastRadius, float effectDuration, float afterBurnDamage, float burnFromContact, float burnAfterContact, ZS_EFaction owningFaction)
    {
        this.blastRadius            = blastRadius;
        this.effectDuration         = effectDuration;
        this.afterBurnDamage        = afterBurnDamage;
        this.burnFromContact        = burnFromContact;
        this.burnAfterContact       = burnAfterContact;
        this.owningFaction          = owningFaction;
    }
}
